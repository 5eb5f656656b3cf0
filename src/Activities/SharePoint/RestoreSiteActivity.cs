using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System;
using Microsoft.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    /// <summary>
    /// The label, title, category and keyword names resolve through R, so each must match a
    /// resource entry.
    /// </summary>
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointRestoreSite),
        TitleResource = nameof(R.ActivityTitleSharePointRestoreSite),
        CategoryResource = nameof(R.CategoryServer),
        KeywordsResource = nameof(R.KeywordsSharePointRestoreSite),
        HelpId = 1005187)]
    [Activity(
        Id = "restore_site",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(RestoreSiteBinder)
    )]
    public class RestoreSiteActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            // The cast holds because the Activity attribute binds this step to RestoreSiteBinder.
            RestoreSiteBinder settings = (RestoreSiteBinder)args.Binder;

            // Site URL, restore URL and backup file fill the format placeholders in that order; no
            // session part is added.
            args.Builder.AppendFormat(R.ActivitySDSharePointRestoreSite,
                settings.SiteURL, settings.RestoreURL, settings.BackupFile);
        }

        /// <summary>
        /// Restores the backup at the restore URL on the server that serves the site URL, into its
        /// default content database or the one named; an existing site there is replaced only when
        /// overwrite is on.
        /// </summary>
        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (RestoreSiteBinder)binder;
            string file = settings.RBackupFile, url = settings.RRestoreURL;
            var application = Utilities.OnServer(() => SPWebApplication.Lookup(new Uri(settings.RSiteURL)), SharePointError.WrongUrl);
            if (!System.IO.File.Exists(file))
                throw new ActivityException(SharePointError.FileNotExist, R.ErrorFileNotExist);
            Utilities.OnServer(() => (settings.DatabaseOption == DatabaseOptions.Specific ? application.ContentDatabases[settings.ContentDatabase].Sites : application.Sites)
                .Restore(url, file, settings.Overwrite));
        }
    }
}
