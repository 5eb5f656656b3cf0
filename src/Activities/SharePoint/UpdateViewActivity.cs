using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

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

        /// <summary>
        /// Changes only what the step sets: a blank value, a row limit of 0 or "does not matter" leaves
        /// the view's setting as it is.
        /// </summary>
        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (UpdateViewBinder)binder;
            var view = new UpdateViewConstruct
            {
                Title = settings.NewView,
                ViewFields = settings.Columns,
                RowLimit = settings.RRowLimit,
                IsDefaultView = settings.IsDefault,
                Query = settings.Query
            };
            Utilities.Invoke(settings, context, sharePoint => sharePoint.UpdateView(settings.RList, settings.RView, view), SharePointError.ViewNotExist);
        }
    }
}
