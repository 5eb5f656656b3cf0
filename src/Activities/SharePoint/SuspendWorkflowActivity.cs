/*
 * Defines the suspend-workflow step. Run converts the binder's instance ID into a workflow
 * instance identifier and asks the SharePoint session to suspend that instance. DescribeStep shows
 * the raw ID and the session text.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointSuspendWorkflow),
        TitleResource = nameof(R.ActivityTitleSharePointSuspendWorkflow),
        CategoryResource = nameof(R.CategoryWorkflow),
        KeywordsResource = nameof(R.KeywordsSharePointSuspendWorkflow),
        HelpId = 1005058)]
    [Activity(
        Id = "suspend_workflow",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(SuspendWorkflowBinder)
    )]
    public class SuspendWorkflowActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            SuspendWorkflowBinder settings = (SuspendWorkflowBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointSuspendWorkflow,
                settings.InstanceID);

            Utilities.GetSharePointSessionString(settings, args.Builder);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (SuspendWorkflowBinder)binder;
            // The ID is passed as a lambda, so ToWorkflowInstanceID controls when RInstanceID is
            // read. This conversion happens before Invoke, outside the call that is given the
            // WorkflowNotExist code.
            var instance = Utilities.ToWorkflowInstanceID(() => settings.RInstanceID);
            // Only the suspend call runs inside Invoke, with WorkflowNotExist as its error code.
            Utilities.Invoke(settings, context, sharePoint => sharePoint.SuspendWorkflow(instance), SharePointError.WorkflowNotExist);
        }
    }
}
