using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    /// <summary>
    /// The label, title, category and keyword names resolve through R, so each must match a
    /// resource entry.
    /// </summary>
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointBackupSite),
        TitleResource = nameof(R.ActivityTitleSharePointBackupSite),
        CategoryResource = nameof(R.CategoryServer),
        KeywordsResource = nameof(R.KeywordsSharePointBackupSite),
        HelpId = 1005146)]
    [Activity(
        Id = "backup_site",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(BackupSiteBinder)
    )]
    public class BackupSiteActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            // The cast holds because the Activity attribute binds this step to BackupSiteBinder.
            BackupSiteBinder settings = (BackupSiteBinder)args.Binder;

            // Site URL and backup file fill the format placeholders in that order; no session part
            // is added to this summary.
            args.Builder.AppendFormat(R.ActivitySDSharePointBackupSite,
                settings.SiteURL, settings.BackupFile);
        }

        /// <summary>
        /// Backs up the whole site collection that holds the URL; an existing file is replaced only
        /// when overwrite is on.
        /// </summary>
        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (BackupSiteBinder)binder;
            string file = settings.RBackupFile;
            if (!settings.Overwrite && System.IO.File.Exists(file))
                throw new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist);
            Utilities.OnWeb(settings.RSiteURL, web => web.Site.WebApplication.Sites.Backup(web.Site.Url, file, settings.Overwrite));
        }
    }
}
