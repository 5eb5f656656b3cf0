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
        LabelResource = nameof(R.ActivityLabelSharePointUpdateView),
        TitleResource = nameof(R.ActivityTitleSharePointUpdateView),
        CategoryResource = nameof(R.CategoryView),
        KeywordsResource = nameof(R.KeywordsSharePointUpdateView),
        HelpId = 1005060)]
    [Activity(
        Id = "update_view",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(UpdateViewBinder)
    )]
    public class UpdateViewActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            // The cast holds because the Activity attribute binds this step to UpdateViewBinder.
            UpdateViewBinder settings = (UpdateViewBinder)args.Binder;

            // View, then list, must match the placeholder order in the format string.
            args.Builder.AppendFormat(R.ActivitySDSharePointUpdateView,
                settings.View, settings.List);

            // Adds the session part to the summary after the step text.
            Utilities.GetSharePointSessionString(settings, args.Builder);
        }
    }
}
