using AutoMate.Core.Interfaces;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds settings for listing workflows on a site or on a single list.
    /// </summary>
    public class GetWorkflowsBinder : SessionControlBinder
    {
        private string _List;
        private WorkflowType _WorkflowType;
        private string _ResultDataset;
        public const string PList = "LIST";
        public const string PResultDataset = "RESULTDATASET";

        /// <summary>
        /// List property
        /// </summary>
        public string List { get { return _List; } set { _List = value; RaisePropertyChanged(nameof(List)); } }

        /// <summary>
        /// Workflow Type property
        /// </summary>
        public WorkflowType WorkflowType { get { return _WorkflowType; } set { _WorkflowType = value; RaisePropertyChanged(nameof(WorkflowType)); } }

        /// <summary>
        /// Result Dataset property
        /// </summary>
        public string ResultDataset { get { return _ResultDataset; } set { _ResultDataset = value; RaisePropertyChanged(nameof(ResultDataset)); } }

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
        /// Load method that extends the session and gets workflows for the Action while determining List type
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            List = p.GetString(PList);

            // As in StartWorkflowBinder, the type comes from whether a list name is present.
            if (!string.IsNullOrWhiteSpace(List))
                WorkflowType = WorkflowType.List;
            else
                WorkflowType = WorkflowType.Site;

            ResultDataset = p.GetString(PResultDataset);
        }

        /// <summary>
        /// Save method that saves the session and returns workflows for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // The list is saved only for list workflows, so switching to Site and saving clears
            // the list on the next load.
            if (WorkflowType == WorkflowType.List)
                p.Set(PList, List);

            p.Set(PResultDataset, ResultDataset);
        }
    }
}
