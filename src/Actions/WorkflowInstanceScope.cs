/*
 * Scopes for workflow instances, site, list or a single ID, valued 0 to 2. GetWorkflowInstances in
 * ISharePointWorkflow takes one of them as its first argument.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum WorkflowInstanceScope
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "site")]
        Site = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "list")]
        List = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "id")]
        ID = 2,
    }
}
