/*
 * Defines the terminate-workflow step. Run converts the binder's instance ID into a workflow
 * instance identifier and asks the SharePoint session to terminate that instance. DescribeStep
 * shows the raw ID and the session text.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointTerminateWorkflow),
        TitleResource = nameof(R.ActivityTitleSharePointTerminateWorkflow),
        CategoryResource = nameof(R.CategoryWorkflow),
        KeywordsResource = nameof(R.KeywordsSharePointTerminateWorkflow),
        HelpId = 1005059)]
    [Activity(
        Id = "terminate_workflow",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(TerminateWorkflowBinder)
    )]
    public class TerminateWorkflowActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            TerminateWorkflowBinder settings = (TerminateWorkflowBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointTerminateWorkflow,
                settings.InstanceID);

            Utilities.GetSharePointSessionString(settings, args.Builder);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (TerminateWorkflowBinder)binder;
            // The ID is passed as a lambda, so ToWorkflowInstanceID controls when RInstanceID is
            // read. This conversion happens before Invoke, outside the call that is given the
            // WorkflowNotExist code.
            var instance = Utilities.ToWorkflowInstanceID(() => settings.RInstanceID);
            // Only the terminate call runs inside Invoke, with WorkflowNotExist as its error code.
            Utilities.Invoke(settings, context, sharePoint => sharePoint.TerminateWorkflow(instance), SharePointError.WorkflowNotExist);
        }
    }
}
