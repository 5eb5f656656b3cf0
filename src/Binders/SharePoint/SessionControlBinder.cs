using AutoMate.Core.Interfaces;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Base binder that picks between session-based and custom authentication before any
    /// action-specific values are saved.
    /// </summary>
    public class SessionControlBinder : CreateSessionBinder
    {
        private Provider _ProviderType;

        public const string PProvider = "PROVIDER";

        /// <summary>
        /// Provider Type property for session vs custom authentication
        /// </summary>
        public Provider ProviderType
        {
            get { return _ProviderType; }
            set
            {
                _ProviderType = value;
                RaisePropertyChanged(nameof(ProviderType));
            }
        }

        /// <summary>
        /// Load method that gets previous info and returns a provider based on if its session or custom
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // A saved provider value or an existing session on the action both mean the step is
            // session based. Only when neither is present does it load as Custom.
            if (!string.IsNullOrEmpty(p.GetString(PProvider)) ||
                context.Info.Action.HasSession(p))
            {
                ProviderType = Provider.Session_Based;
            }
            else
            {
                ProviderType = Provider.Custom;
            }
        }

        /// <summary>
        /// Save method that saves the session and the provider
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            // This does not call base.Save. Saving goes through SaveCustom or SaveSession
            // depending on the provider type.
            if (ProviderType == Provider.Custom)
            {
                SaveCustom(p, context);
            }
            else
            {
                SaveSession(p, context);
            }
        }
    }
}
