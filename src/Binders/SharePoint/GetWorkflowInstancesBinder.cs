using AutoMate.Core.Interfaces;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds settings for listing workflow instances by site, list item, or workflow ID scope.
    /// </summary>
    public class GetWorkflowInstancesBinder : SessionControlBinder
    {
        private string _List;
        private string _ItemID;
        private string _WorkflowID;
        private WorkflowInstanceScope _Scope;
        private string _ResultDataset;

        public const string PList = "LIST";
        public const string PScope = "SCOPE";
        public const string PItemID = "ITEMID";
        public const string PWorkflowID = "WORKFLOWID";
        public const string PResultDataset = "RESULTDATASET";

        /// <summary>
        /// List property
        /// </summary>
        public string List { get { return _List; } set { _List = value; RaisePropertyChanged(nameof(List)); } }

        /// <summary>
        /// Item ID property
        /// </summary>
        public string ItemID { get { return _ItemID; } set { _ItemID = value; RaisePropertyChanged(nameof(ItemID)); } }

        /// <summary>
        /// Workflow ID property
        /// </summary>
        public string WorkflowID { get { return _WorkflowID; } set { _WorkflowID = value; RaisePropertyChanged(nameof(WorkflowID)); } }

        /// <summary>
        /// Scope property
        /// </summary>
        public WorkflowInstanceScope Scope { get { return _Scope; } set { _Scope = value; RaisePropertyChanged(nameof(Scope)); } }

        /// <summary>
        /// Result Dataset property
        /// </summary>
        public string ResultDataset { get { return _ResultDataset; } set { _ResultDataset = value; RaisePropertyChanged(nameof(ResultDataset)); } }

        /// <summary>
        /// Required return type for List
        /// </summary>
        public string RListTitle
        {
            get
            {
                if (string.IsNullOrWhiteSpace(List))
                    throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        /// <summary>
        /// Required return type for Result Dataset
        /// </summary>
        public string RResultDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultDataset))
                    throw new MissingRequiredParameterException(PResultDataset);
                return ResultDataset;
            }
        }

        /// <summary>
        /// Required return type for Item ID
        /// </summary>
        public int RItemID
        {
            get { return GetInt(PItemID, ItemID); }
        }

        /// <summary>
        /// Required return type for Workflow ID
        /// </summary>
        public string RWorkflowID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(WorkflowID))
                    throw new MissingRequiredParameterException(PWorkflowID);
                return WorkflowID;
            }
        }

        /// <summary>
        /// Load method that extends the session and gets a workflow instance for the Action while determining List type
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // A missing SCOPE value defaults to Site, which matches Save omitting the key for
            // Site.
            Scope = p.GetEnum(PScope, WorkflowInstanceScope.Site);
            List = p.GetString(PList);
            ItemID = p.GetString(PItemID);
            WorkflowID = p.GetString(PWorkflowID);
            ResultDataset = p.GetString(PResultDataset);
        }

        /// <summary>
        /// Save method that saves the session and returns workflow instance for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Site is the default, so it is not written. Load restores it through the GetEnum
            // fallback.
            if (Scope != WorkflowInstanceScope.Site)
                p.Set(PScope, Scope);

            // Only the fields that belong to the chosen scope are saved. Values typed for another
            // scope are dropped on save.
            if (Scope == WorkflowInstanceScope.List)
            {
                p.Set(PList, List);
                p.Set(PItemID, ItemID);
            } else if (Scope == WorkflowInstanceScope.ID)
            {
                p.Set(PWorkflowID, WorkflowID);
            }

            p.Set(PResultDataset, ResultDataset);
        }
    }
}
