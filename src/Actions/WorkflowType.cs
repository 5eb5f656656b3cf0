/*
 * Workflow kinds, site or list, valued 0 and 1. GetWorkflows and StartWorkflow in
 * ISharePointWorkflow take one as their first argument.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum WorkflowType
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "site")]
        Site = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "list")]
        List = 1,
    }
}
