using AutoMate.Core.Interfaces;
using System;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds the workflow instance to suspend. The instance ID is kept as free text so the editor
    /// can hold any input, and it is only checked when RInstanceID is read.
    /// </summary>
    public class SuspendWorkflowBinder : SessionControlBinder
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
                // Rejects null, empty or whitespace before parsing, so a missing value reports the
                // parameter as missing rather than as badly formatted.
                if (string.IsNullOrWhiteSpace(InstanceID))
                    throw new MissingRequiredParameterException(PInstanceID);
                Guid parsedGuid;
                // Any text that is not a valid Guid, such as "abc", raises a FormatException named
                // after the parameter key.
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
