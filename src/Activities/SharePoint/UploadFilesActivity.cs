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
        LabelResource = nameof(R.ActivityLabelSharePointUploadFiles),
        TitleResource = nameof(R.ActivityTitleSharePointUploadFiles),
        CategoryResource = nameof(R.CategoryDocument),
        KeywordsResource = nameof(R.KeywordsSharePointUploadFiles),
        HelpId = 1005061)]
    [Activity(
        Id = "upload_file",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(UploadFilesBinder)
    )]
    public class UploadFilesActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            // The cast holds because the Activity attribute binds this step to UploadFilesBinder.
            UploadFilesBinder settings = (UploadFilesBinder)args.Binder;

            // Multiple mode lists local before remote files; every other mode falls through to the
            // single-file text built from source and URL.
            if (settings.UploadType == UploadType.Multiple)
            {
                args.Builder.AppendFormat(R.ActivitySDSharePointUploadFiles,
                    settings.LocalFiles, settings.RemoteFiles);
            }
            else
            {
                args.Builder.AppendFormat(R.ActivitySDSharePointUploadFile,
                    settings.Source, settings.URL);
            }

            // The session part is added in both modes.
            Utilities.GetSharePointSessionString(settings, args.Builder);
        }
    }
}
