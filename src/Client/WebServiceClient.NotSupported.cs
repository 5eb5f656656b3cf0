/*
 * Fills in the WebServiceClient members for site templates, sites, search, groups, roles,
 * permissions, views and workflows with bodies that throw as soon as they are called. No body
 * opens a component, calls Connect or reads License, so calling one costs no round trip to the
 * server. The error each caller gets is built by the NotSupported helper, which every member here
 * throws.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Plugins.SharePoint.Datasets;
using AutoMate.Resources.Plugins.SharePoint;
using System;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Client
{
    /// <summary>
    /// The SharePoint 2007 web services offer no site template, site, search, group, user, role,
    /// permission, view or workflow calls: each of these members answers that the activity is not
    /// supported
    /// </summary>
    public partial class WebServiceClient
    {
        /// <summary>
        /// Each call builds a new exception rather than sharing one instance. The stack trace is
        /// set when throw runs, so it names the member the step called, and no throw overwrites
        /// another's trace.
        /// </summary>
        private static ActivityException NotSupported()
        {
            return new ActivityException(SharePointError.ActivityNotSupported, R.ErrorActivityNotSupported);
        }

        #region Site Operations

        /// <summary>
        /// Members with a return type never return. The throw comes before any argument is read, so
        /// a null or unknown argument gives the same ActivityNotSupported error.
        /// </summary>
        public List<string> GetSiteTemplates() { throw NotSupported(); }

        public List<ItemConstruct> GetSiteTemplateConstruct() { throw NotSupported(); }

        public SiteConstruct CreateSite(SiteConstruct site) { throw NotSupported(); }

        public void DeleteSite(string url) { throw NotSupported(); }

        public void UpdateSite(SiteConstruct site) { throw NotSupported(); }

        public List<SearchResultConstruct> Search(SearchConstruct search) { throw NotSupported(); }

        #endregion

        #region Group Operations

        /// <summary>
        /// Group and user ids are not checked against the site: any id, zero or negative included,
        /// ends in the same exception.
        /// </summary>
        public List<GroupConstruct> GetGroups() { throw NotSupported(); }

        public List<UserConstruct> GetUsers(int goupId) { throw NotSupported(); }

        public void CreateGroup(GroupConstruct group) { throw NotSupported(); }

        public void DeleteGroup(int groupId) { throw NotSupported(); }

        public void UpdateGroup(int groupId, GroupConstruct group) { throw NotSupported(); }

        public void AddUserToGroup(int groupId, UserConstruct user) { throw NotSupported(); }

        public void RemoveUserFromGroup(int groupId, UserConstruct user) { throw NotSupported(); }

        #endregion

        #region Role Operations

        public List<RoleConstruct> GetRoles() { throw NotSupported(); }

        public void CreateRole(RoleConstruct role) { throw NotSupported(); }

        public void DeleteRole(string roleName) { throw NotSupported(); }

        public void UpdateRole(string roleName, RoleConstruct role) { throw NotSupported(); }

        /// <summary>
        /// Permission changes sit in the role region but throw the same error; a
        /// PermissionConstruct is never inspected, so a null one still reaches the throw.
        /// </summary>
        public void AddPermission(PermissionConstruct permissionConstruct) { throw NotSupported(); }

        public void RemovePermission(PermissionConstruct permissionConstruct) { throw NotSupported(); }

        #endregion

        #region View Operations

        public List<ViewDataset> GetViews(string listTitle) { throw NotSupported(); }

        public void DeleteView(string listTitle, string viewTitle) { throw NotSupported(); }

        public void UpdateView(string listTitle, string viewTitle, UpdateViewConstruct viewConstruct) { throw NotSupported(); }

        public void AddView(string listTitle, ViewConstruct viewConstruct) { throw NotSupported(); }

        #endregion

        #region Workflow Operations

        /// <summary>
        /// The host reports this error like any other ActivityException; RunTask prints its Code
        /// and message under the step's description.
        /// </summary>
        public List<WorkflowDataset> GetWorkflows(WorkflowType workflowType, string listTitle) { throw NotSupported(); }

        public List<WorkflowInstanceDataset> GetWorkflowInstances(WorkflowInstanceScope scope, string listTitle, int itemID, string workflowID) { throw NotSupported(); }

        public string StartWorkflow(WorkflowType workflowType, string workflowName, string listTitle, int itemID, IDictionary<string, object> workflowParameters) { throw NotSupported(); }

        public void CancelWorkflow(Guid instanceID) { throw NotSupported(); }

        public void ResumeWorkflow(Guid instanceID) { throw NotSupported(); }

        public void SuspendWorkflow(Guid instanceID) { throw NotSupported(); }

        public void TerminateWorkflow(Guid instanceID) { throw NotSupported(); }

        #endregion
    }
}
