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
        LabelResource = nameof(R.ActivityLabelSharePointDownloadFiles),
        TitleResource = nameof(R.ActivityTitleSharePointDownloadFiles),
        CategoryResource = nameof(R.CategoryDocument),
        KeywordsResource = nameof(R.KeywordsSharePointDownloadFiles),
        HelpId = 1005053)]
    [Activity(
        Id = "download_file",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(DownloadFilesBinder)
    )]
    public class DownloadFilesActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            // The cast holds because the Activity attribute binds this step to
            // DownloadFilesBinder.
            DownloadFilesBinder settings = (DownloadFilesBinder)args.Binder;

            // Multiple mode describes the remote and local file settings; every other mode falls
            // through to the single-file text built from URL and destination.
            if (settings.DownloadType == DownloadType.Multiple)
            {
                args.Builder.AppendFormat(R.ActivitySDSharePointDownloadFiles,
                    settings.RemoteFiles, settings.LocalFiles);
            }
            else
            {
                args.Builder.AppendFormat(R.ActivitySDSharePointDownloadFile,
                    settings.URL, settings.Destination);
            }

            // The session part is added in both modes.
            Utilities.GetSharePointSessionString(settings, args.Builder);
        }
    }
}
