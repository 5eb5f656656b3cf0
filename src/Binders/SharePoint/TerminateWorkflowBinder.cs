using AutoMate.Core.Interfaces;
using System;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds the workflow instance to terminate, with the same instance ID handling as the suspend
    /// binder.
    /// </summary>
    public class TerminateWorkflowBinder : SessionControlBinder
    {
        private string _InstanceID;
        public const string PInstanceID = "INSTANCEID";

        /// <summary>
        /// Instance ID property
        /// </summary>
        public string InstanceID { get { return _InstanceID; } set { _InstanceID = value; RaisePropertyChanged(nameof(InstanceID)); } }

        /// <summary>
        /// Required return type for Instance ID
        /// </summary>

        public Guid RInstanceID
        {
            get
            {
                // Missing input is reported before format is checked, so an empty ID never reaches
                // Guid.TryParse.
                if (string.IsNullOrWhiteSpace(InstanceID))
                    throw new MissingRequiredParameterException(PInstanceID);
                Guid parsedGuid;
                // Text that does not parse as a Guid raises a FormatException carrying the
                // parameter key.
                if (!Guid.TryParse(InstanceID, out parsedGuid))
                    throw new FormatException(PInstanceID);
                return parsedGuid;
            }
        }

        /// <summary>
        /// Load method that extends the session and creates an instanceID on the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            InstanceID = p.GetString(PInstanceID);
        }

        /// <summary>
        /// Save method that saves the session and returns an instanceID on the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PInstanceID, InstanceID);
        }
    }
}
