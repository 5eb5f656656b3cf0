/*
 * Workflow operations. GetWorkflows and StartWorkflow choose site or list workflows through
 * WorkflowType, and instances are looked up by WorkflowInstanceScope. StartWorkflow returns a
 * string, while cancel, resume, suspend and terminate each take a Guid instance ID.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Datasets;
using System;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Core
{
    public interface ISharePointWorkflow
    {

        List<WorkflowDataset> GetWorkflows(WorkflowType workflowType, string listTitle);

        List<WorkflowInstanceDataset> GetWorkflowInstances(WorkflowInstanceScope scope, string listTitle, int itemID, string workflowID);

        /// <summary>
        /// Workflow parameters are passed as name-to-object pairs.
        /// </summary>
        string StartWorkflow(WorkflowType workflowType, string workflowName, string listTitle, int itemID, IDictionary<string, object> workflowParameters);

        void CancelWorkflow(Guid instanceID);

        void ResumeWorkflow(Guid instanceID);

        void SuspendWorkflow(Guid instanceID);

        void TerminateWorkflow(Guid instanceID);
    }
}
