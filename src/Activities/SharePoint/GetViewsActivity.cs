/*
 * Defines the get-views step. Run asks the SharePoint session for the views of the named list and
 * stores whatever Invoke returns in the result dataset. DescribeStep names the list, the dataset
 * and the session.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointGetViews),
        TitleResource = nameof(R.ActivityTitleSharePointGetViews),
        CategoryResource = nameof(R.CategoryView),
        KeywordsResource = nameof(R.KeywordsSharePointGetViews),
        HelpId = 1005189)]
    [Activity(
        Id = "get_views",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(GetViewsBinder)
    )]
    public class GetViewsActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            GetViewsBinder settings = (GetViewsBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointGetViews,
                settings.List, settings.ResultDataset);

            Utilities.GetSharePointSessionString(settings, args.Builder);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (GetViewsBinder)binder;
            // Arguments are evaluated left to right, so RResultDataset is read before Invoke runs.
            // Invoke then returns the lambda's value, with WrongTitle as its error code, and
            // SetDataset runs only after that value is back.
            Utilities.SetDataset(context, settings.RResultDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetViews(settings.RList), SharePointError.WrongTitle));
        }
    }
}
