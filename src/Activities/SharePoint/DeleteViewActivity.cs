/*
 * Defines the delete-view step. Run asks the SharePoint session to remove the named view from the
 * named list, with ViewNotExist as the error code for the call. DescribeStep shows the view, the
 * list and the session text.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointDeleteView),
        TitleResource = nameof(R.ActivityTitleSharePointDeleteView),
        CategoryResource = nameof(R.CategoryView),
        KeywordsResource = nameof(R.KeywordsSharePointDeleteView),
        HelpId = 1005052)]
    [Activity(
        Id = "delete_view",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(DeleteViewBinder)
    )]
    public class DeleteViewActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            DeleteViewBinder settings = (DeleteViewBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointDeleteView,
                settings.View, settings.List);

            Utilities.GetSharePointSessionString(settings, args.Builder);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (DeleteViewBinder)binder;
            // RList and RView are read inside the lambda, so they are read only when Invoke runs
            // it, not before.
            Utilities.Invoke(settings, context, sharePoint => sharePoint.DeleteView(settings.RList, settings.RView), SharePointError.ViewNotExist);
        }
    }
}
