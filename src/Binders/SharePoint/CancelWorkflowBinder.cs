/*
 * Carries the instance ID of a workflow to cancel; it is stored as text and parsed to a Guid only
 * when RInstanceID is read.
 */
using System;
using AutoMate.Plugins;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class CancelWorkflowBinder : SessionControlBinder
    {
        string _InstanceID;
        public const string PInstanceID = "INSTANCEID";

        public string InstanceID
        {
            get => _InstanceID;
            set { _InstanceID = value; RaisePropertyChanged(nameof(InstanceID)); }
        }

        public Guid RInstanceID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(InstanceID))
                    throw new MissingRequiredParameterException(PInstanceID);

                // Example: blank text throws MissingRequiredParameterException, while "abc" fails
                // Guid.TryParse and throws a FormatException whose message is the key name
                // INSTANCEID.
                if (!Guid.TryParse(InstanceID, out var id))
                    throw new FormatException(PInstanceID);

                return id;
            }
        }


        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            InstanceID = p.GetString(PInstanceID);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PInstanceID, InstanceID);
        }
    }
}
