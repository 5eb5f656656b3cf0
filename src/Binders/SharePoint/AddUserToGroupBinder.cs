/*
 * Carries the settings of a step that adds a user to a group: the group ID, a title, the login and
 * an optional e-mail, loaded from and saved to an AmlParam as notifying properties. RId, RTitle
 * and RLogin are checked accessors that throw MissingRequiredParameterException naming the key
 * when the value is null.
 */
using System;
using System.Text;
using AutoMate.Plugins;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class AddUserToGroupBinder : SessionControlBinder
    {
        string _Id;
        string _Title;
        string _Login;
        string _Email;

        public const string PId = "ID",
            PLogin = "LOGIN",
            PTitle = "TITLE",
            PEmail = "EMAIL";
        public AddUserToGroupBinder() { }

        public string Id
        {
            get { return _Id; }
            set { _Id = value; RaisePropertyChanged("Id"); }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; RaisePropertyChanged("Title"); }
        }

        public string Login
        {
            get { return _Login; }
            set { _Login = value; RaisePropertyChanged("Login"); }
        }

        public string Email
        {
            get { return _Email; }
            set { _Email = value; RaisePropertyChanged("Email"); }
        }

        /// <summary>
        /// Only null is rejected; an empty or whitespace string is returned as is.
        /// </summary>
        public string RId
        {
            get
            {
                if (Id == null)
                    throw new MissingRequiredParameterException(PId);
                return Id;
            }
        }
        public string RTitle
        {
            get
            {
                if (Title == null)
                    throw new MissingRequiredParameterException(PTitle);
                return Title;
            }
        }
        public string RLogin
        {
            get
            {
                if (Login == null)
                    throw new MissingRequiredParameterException(PLogin);
                return Login;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            Id = p.GetString(PId);
            Title = p.GetString(PTitle);
            Login = p.GetString(PLogin);
            Email = p.GetString(PEmail);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Set is called for ID, TITLE and LOGIN whatever their values.
            p.Set(PId, Id);
            p.Set(PTitle, Title);
            p.Set(PLogin, Login);
            // Email is the only optional key. It is skipped when null or empty, but a
            // whitespace-only address is still written.
            if (!String.IsNullOrEmpty(Email))
                p.Set(PEmail, Email);
        }
    }
}
