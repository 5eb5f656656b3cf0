/*
 * Holds the settings of a step that lists a user's alerts: the site URL, the user, how the user is
 * matched and the name of the dataset that receives the results. Load reads each key, using Login
 * as the fallback filter, and Save writes them all except a filter equal to the enum's zero value.
 * All three checked accessors, including RResultDataset, throw MissingRequiredParameterException
 * when the value is null or whitespace.
 */
using System.Text;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class ListUserAlertsBinder : GenericBinder
    {
        string _SiteURL;
        UserAlertFilter _UserFilter;
        string _User;
        /// <summary>
        /// Name of the dataset the results go into; it is required, as RResultDataset shows.
        /// </summary>
        string _ResultDataset;

        public const string PResultDataset = "RESULTDATASET",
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

        public string ResultDataset
        {
            get { return _ResultDataset; }
            set { _ResultDataset = value; RaisePropertyChanged("ResultDataset"); }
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

        public string RResultDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultDataset))
                    throw new MissingRequiredParameterException(PResultDataset);
                return ResultDataset;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            SiteURL = p.GetString(PSiteURL);
            User = p.GetString(PUser);
            // Login is used when USERFILTER is absent.
            UserFilter = p.GetEnum<UserAlertFilter>(PUserFilter, UserAlertFilter.Login);
            ResultDataset = p.GetString(PResultDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSiteURL, SiteURL);
            p.Set(PUser, User);
            // As in the other alert binders, a zero-valued filter is left out and reloads as
            // Login.
            if (UserFilter != default) p.Set(PUserFilter, UserFilter);
            // ResultDataset is written even when blank; only reading RResultDataset enforces it.
            p.Set(PResultDataset, ResultDataset);
        }
    }
}
