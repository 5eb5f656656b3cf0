/*
 * Holds the settings of a step that creates an alert for a user: the site URL, the user and how
 * that value is matched, a list and an optional item, a title, and the delivery, event and
 * frequency choices. Load reads each key and falls back to Login, Email, All and Immediate for the
 * four enums. Save writes the required strings every time, but writes each enum only when it
 * differs from its type's zero value and writes the item ID only when it is not blank. The
 * R-prefixed accessors throw MissingRequiredParameterException for null or whitespace values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class CreateUserAlertBinder : GenericBinder
    {
        string _SiteURL;
        /// <summary>
        /// Decides how the User string is matched; it is read from USERFILTER.
        /// </summary>
        UserAlertFilter _UserFilter;
        string _User;
        string _List;
        /// <summary>
        /// Optional: Save leaves it out when blank, and no checked accessor exists for it.
        /// </summary>
        string _ItemID;
        string _Title;
        UserAlertDelivery _AlertType;
        UserAlertEventType _AlertEvent;
        UserAlertFrequency _AlertFrequency;

        /// <summary>
        /// PType, PEvent and PFrequency hold AlertType, AlertEvent and AlertFrequency respectively.
        /// </summary>
        public const string PSiteURL = "SITEURL",
            PUser = "USER",
            PUserFilter = "USERFILTER",
            PList = "LIST",
            PItemID = "ITEMID",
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

        public string List
        {
            get { return _List; }
            set { _List = value; RaisePropertyChanged("List"); }
        }

        public string ItemID
        {
            get { return _ItemID; }
            set { _ItemID = value; RaisePropertyChanged("ItemID"); }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; RaisePropertyChanged("Title"); }
        }

        public UserAlertDelivery AlertType
        {
            get { return _AlertType; }
            set { _AlertType = value; RaisePropertyChanged("AlertType"); }
        }

        public UserAlertEventType AlertEvent
        {
            get { return _AlertEvent; }
            set { _AlertEvent = value; RaisePropertyChanged("AlertEvent"); }
        }

        public UserAlertFrequency AlertFrequency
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

        public string RList
        {
            get
            {
                if (string.IsNullOrWhiteSpace(List))
                    throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        public string RTitle
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Title))
                    throw new MissingRequiredParameterException(PTitle);
                return Title;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            SiteURL = p.GetString(PSiteURL);
            User = p.GetString(PUser);
            // Falls back to UserAlertFilter.Login when USERFILTER is absent.
            UserFilter = p.GetEnum<UserAlertFilter>(PUserFilter, UserAlertFilter.Login);
            List = p.GetString(PList);
            ItemID = p.GetString(PItemID);
            Title = p.GetString(PTitle);
            AlertType = p.GetEnum<UserAlertDelivery>(PType, UserAlertDelivery.Email);
            AlertEvent = p.GetEnum<UserAlertEventType>(PEvent, UserAlertEventType.All);
            AlertFrequency = p.GetEnum<UserAlertFrequency>(PFrequency, UserAlertFrequency.Immediate);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSiteURL, SiteURL);
            p.Set(PUser, User);
            // When the filter equals the enum's zero value the key is left out, and Load then
            // returns its Login fallback instead.
            if (UserFilter != default) p.Set(PUserFilter, UserFilter);
            p.Set(PList, List);
            if (!string.IsNullOrWhiteSpace(ItemID)) p.Set(PItemID, ItemID);
            p.Set(PTitle, Title);
            // The same zero-value rule applies to each alert enum; an omitted key reloads as
            // Email, All or Immediate respectively.
            if (AlertType != default) p.Set(PType, AlertType);
            if (AlertEvent != default) p.Set(PEvent, AlertEvent);
            if (AlertFrequency != default) p.Set(PFrequency, AlertFrequency);

        }
    }
}
