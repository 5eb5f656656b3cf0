/*
 * Holds the settings of a step that deletes one user alert, identified by the site URL, the user,
 * how the user is matched and the alert ID. Load and Save move these values between an AmlParam
 * and notifying properties. RSiteURL, RUser and RID throw MissingRequiredParameterException when
 * their value is null or whitespace.
 */
using System.Text;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class DeleteUserAlertBinder : GenericBinder
    {
        string _SiteURL;
        UserAlertFilter _UserFilter;
        string _User;
        /// <summary>
        /// Alert ID kept as text; it is not parsed here.
        /// </summary>
        string _ID;

        public const string PID = "ID",
            PSiteURL = "SITEURL",
            PUser = "USER",
            PUserFilter = "USERFILTER";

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
            // PID is "ID", the same as the property name, so the notification names ID.
            set { _ID = value; RaisePropertyChanged(PID); }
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
            // USERFILTER falls back to Login when absent.
            UserFilter = p.GetEnum<UserAlertFilter>(PUserFilter, UserAlertFilter.Login);
            ID = p.GetString(PID);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSiteURL, SiteURL);
            p.Set(PUser, User);
            // The filter key is skipped when its value is the enum's zero value, so a reload takes
            // Load's Login fallback; site, user and ID are always written.
            if (UserFilter != default) p.Set(PUserFilter, UserFilter);
            p.Set(PID, ID);
        }
    }
}
