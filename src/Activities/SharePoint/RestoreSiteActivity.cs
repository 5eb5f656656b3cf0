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
    }
}
