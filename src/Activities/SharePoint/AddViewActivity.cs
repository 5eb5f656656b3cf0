/*
 * Defines the add-view step. DescribeStep builds the editor's summary from the binder's plain
 * values plus the session text. Run copies the binder's settings into a ViewConstruct and passes
 * it to the SharePoint AddView call for the named list, through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointAddView),
        TitleResource = nameof(R.ActivityTitleSharePointAddView),
        CategoryResource = nameof(R.CategoryView),
        KeywordsResource = nameof(R.KeywordsSharePointAddView),
        HelpId = 1005050)]
    [Activity(
        Id = "add_view",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(AddViewBinder)
    )]
    public class AddViewActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            AddViewBinder settings = (AddViewBinder)args.Binder;

            // Uses the plain View, List and Columns values rather than the R-prefixed ones that
            // Run reads, so the summary shows whatever has been typed so far.
            args.Builder.AppendFormat(R.ActivitySDSharePointAddView,
                settings.View, settings.List, settings.Columns);

            // The session text is appended after the formatted text, so it ends up at the end of
            // the summary.
            Utilities.GetSharePointSessionString(settings, args.Builder);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (AddViewBinder)binder;
            // Title, columns and row limit come from the R-prefixed values. IsDefault and Query
            // are copied as they stand.
            var view = new ViewConstruct
            {
                Title = settings.RView,
                ViewFields = settings.RColumns,
                RowLimit = settings.RRowLimit,
                IsDefaultView = settings.IsDefault,
                Query = settings.Query
            };
            // The list title is passed next to the construct, not inside it. WrongTitle is the
            // error code given to Invoke for this call.
            Utilities.Invoke(settings, context, sharePoint => sharePoint.AddView(settings.RList, view), SharePointError.WrongTitle);
        }
    }
}
