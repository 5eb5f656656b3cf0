using AutoMate.Core.Interfaces;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Data;
using System.Collections.ObjectModel;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds settings for starting a site or list workflow, with optional workflow parameters and a
    /// result variable.
    /// </summary>
    public class StartWorkflowBinder : SessionControlBinder, IMultiObjectBinder
    {
        private WorkflowType _WorkflowType;
        private string _WorkflowName;
        private string _List;
        private string _ItemID;
        private string _ResultVariable;

        public const string PList = "LIST";
        public const string PItemID = "ITEMID";
        public const string PWorkflowName = "WORKFLOWNAME";
        /// <summary>
        /// This key is private to the class, unlike the other keys.
        /// </summary>
        const string PResultVariable = "RESULTVARIABLE";

        /// <summary>
        /// Workflow Type property
        /// </summary>
        public WorkflowType WorkflowType { get { return _WorkflowType; } set { _WorkflowType = value; RaisePropertyChanged(nameof(WorkflowType)); } }

        /// <summary>
        /// Workflow Name property
        /// </summary>
        public string WorkflowName { get { return _WorkflowName; } set { _WorkflowName = value; RaisePropertyChanged(nameof(WorkflowName)); } }

        /// <summary>
        /// List property
        /// </summary>
        public string List { get { return _List; } set { _List = value; RaisePropertyChanged(nameof(List)); } }

        /// <summary>
        /// Item ID property
        /// </summary>
        public string ItemID { get { return _ItemID; } set { _ItemID = value; RaisePropertyChanged(nameof(ItemID)); } }

        /// <summary>
        /// Workflow Parameters property
        /// </summary>
        public ObservableCollection<Parameter> WorkflowParameters { get; private set; }

        /// <summary>
        /// Result Variable property
        /// </summary>
        public string ResultVariable { get { return _ResultVariable; } set { _ResultVariable = value; RaisePropertyChanged(nameof(ResultVariable)); } }

        /// <summary>
        /// Default constructor
        /// </summary>
        public StartWorkflowBinder()
        {
            WorkflowParameters = new ObservableCollection<Parameter>();
        }

        /// <summary>
        /// Required return type for Workflow Name
        /// </summary>
        public string RWorkflowName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(WorkflowName))
                    throw new MissingRequiredParameterException(PWorkflowName);
                return WorkflowName;
            }
        }

        /// <summary>
        /// Required return type for List
        /// </summary>
        public string RList
        {
            get
            {
                if (string.IsNullOrWhiteSpace(List))
                    throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        /// <summary>
        /// Required return type for Result Variable
        /// </summary>
        public string RResultVariable
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultVariable))
                    throw new MissingRequiredParameterException(PResultVariable);
                return ResultVariable;
            }
        }

        /// <summary>
        /// Required return type for ItemID
        /// </summary>
        public int RItemID
        {
            // GetInt validates and converts the item ID text under the ITEMID key.
            get { return GetInt(PItemID, ItemID); }
        }

        /// <summary>
        /// Load method that extends the session and grabs the Workflow and item information for the Action while determining Workflow type
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            WorkflowName = p.GetString(PWorkflowName);
            List = p.GetString(PList);
            ItemID = p.GetString(PItemID);

            // The workflow type is not stored itself. It is inferred from whether a list name was
            // saved, so a blank list always loads as a site workflow.
            if (!string.IsNullOrWhiteSpace(List))
                WorkflowType = WorkflowType.List;
            else
                WorkflowType = WorkflowType.Site;

            // Clears parameters from an earlier load so that loading twice does not duplicate
            // them.
            WorkflowParameters.Clear();

            foreach (Parameter n in p.GetObjects<Parameter>())
                WorkflowParameters.Add(n);

            ResultVariable = p.GetString(PResultVariable);
        }

        /// <summary>
        /// Save method that extends the session and saves the Workflow and item information for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PWorkflowName, WorkflowName);

            // List and item ID are written only for list workflows, which keeps the inference in
            // Load consistent. A site workflow saves no list, so it reloads as a site workflow.
            if (WorkflowType == WorkflowType.List)
            {
                p.Set(PList, List);
                p.Set(PItemID, ItemID);

            }
            p.Set(PResultVariable, ResultVariable);

            // Existing objects are always removed, so parameters deleted since the last save do
            // not come back; the current ones are added when there are any.
            p.RemoveObjects();
            if (WorkflowParameters.Count > 0)
            {
                p.AddObjects(WorkflowParameters);
            }
        }
    }
}
