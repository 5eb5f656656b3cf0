/*
 * Holds the settings of a step that changes an existing user alert, found by the site URL, the
 * user, the user filter and the alert ID. The title and the three alert choices are optional
 * changes. Load falls back to DoesNotMatter for each enum, and Save writes the title only when it
 * is not blank and each enum only when it is not its type's zero value. These update enums are
 * separate from the ones used when creating an alert, and each has a DoesNotMatter member.
 * RSiteURL, RUser and RID throw MissingRequiredParameterException for null or whitespace.
 */
using System.Text;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class UpdateUserAlertBinder : GenericBinder
    {
        string _SiteURL;
        UserAlertFilter _UserFilter;
        string _User;
        string _ID;
        /// <summary>
        /// Optional new title; no checked accessor reads it, and Save leaves it out when blank.
        /// </summary>
        string _Title;
        /// <summary>
        /// Update enums, separate from the creation enums, each with a DoesNotMatter member that
        /// Load uses as its fallback.
        /// </summary>
        UserAlertUpdateDelivery _AlertType;
        UserAlertUpdateEventType _AlertEvent;
        UserAlertUpdateFrequency _AlertFrequency;

        public const string PSiteURL = "SITEURL",
            PUser = "USER",
            PUserFilter = "USERFILTER",
            PID = "ID",
            PTitle = "TITLE",
            PType = "TYPE",
            PEvent = "EVENT",
            PFrequency = "FREQUENCY";

        public string SiteURL
        {
            get { return _SiteURL; }
            set { _SiteURL = value; RaisePropertyChanged("SiteURL"); }
        }

        public UserAlertFilter UserFilter
        {
            get { return _UserFilter; }
            set { _UserFilter = value; RaisePropertyChanged("UserFilter"); }
        }

        public string User
        {
            get { return _User; }
            set { _User = value; RaisePropertyChanged("User"); }
        }

        public string ID
        {
            get { return _ID; }
            // PID is "ID", so the notification names this property.
            set { _ID = value; RaisePropertyChanged(PID); }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; RaisePropertyChanged("Title"); }
        }

        public UserAlertUpdateDelivery AlertType
        {
            get { return _AlertType; }
            set { _AlertType = value; RaisePropertyChanged("AlertType"); }
        }

        public UserAlertUpdateEventType AlertEvent
        {
            get { return _AlertEvent; }
            set { _AlertEvent = value; RaisePropertyChanged("AlertEvent"); }
        }

        public UserAlertUpdateFrequency AlertFrequency
        {
            get { return _AlertFrequency; }
            set { _AlertFrequency = value; RaisePropertyChanged("AlertFrequency"); }
        }

        public string RSiteURL
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SiteURL))
                    throw new MissingRequiredParameterException(PSiteURL);
                return SiteURL;
            }
        }

        public string RUser
        {
            get
            {
                if (string.IsNullOrWhiteSpace(User))
                    throw new MissingRequiredParameterException(PUser);
                return User;
            }
        }

        public string RID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ID))
                    throw new MissingRequiredParameterException(PID);
                return ID;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            SiteURL = p.GetString(PSiteURL);
            User = p.GetString(PUser);
            UserFilter = p.GetEnum<UserAlertFilter>(PUserFilter, UserAlertFilter.Login);
            ID = p.GetString(PID);
            Title = p.GetString(PTitle);
            // An absent TYPE, EVENT or FREQUENCY key loads as DoesNotMatter.
            AlertType = p.GetEnum<UserAlertUpdateDelivery>(PType, UserAlertUpdateDelivery.DoesNotMatter);
            AlertEvent = p.GetEnum<UserAlertUpdateEventType>(PEvent, UserAlertUpdateEventType.DoesNotMatter);
            AlertFrequency = p.GetEnum<UserAlertUpdateFrequency>(PFrequency, UserAlertUpdateFrequency.DoesNotMatter);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSiteURL, SiteURL);
            p.Set(PUser, User);
            if (UserFilter != default) p.Set(PUserFilter, UserFilter);
            p.Set(PID, ID);
            // ID is always written, while an empty or whitespace title is left out.
            if (!string.IsNullOrWhiteSpace(Title)) p.Set(PTitle, Title);
            // Each enum is written only when it is not its zero value; an omitted key comes back
            // as DoesNotMatter from Load.
            if (AlertType != default) p.Set(PType, AlertType);
            if (AlertEvent != default) p.Set(PEvent, AlertEvent);
            if (AlertFrequency != default) p.Set(PFrequency, AlertFrequency);
        }
    }
}
