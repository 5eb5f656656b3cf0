/*
 * Holds the settings for creating a role as bindable string properties and copies them between the
 * AmlParam keys NAME, DESC, PERMISSIONS and ORDER. Load and Save each run the base binder first
 * and then handle these four keys, and every setter raises a change notification. RName and
 * RPermission are the checked reads: they throw MissingRequiredParameterException, naming the key,
 * when the value is null, empty or whitespace.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class CreateRoleBinder: SessionControlBinder
    {
        #region Members
        /// <summary>
        /// Public field holding the PermissionTypes enum type.
        /// </summary>
        public System.Type T = typeof(AutoMate.Plugins.SharePoint.Actions.PermissionTypes);
        #endregion

        #region Fields

        private string _Name;
        private string _Description;
        private string _Permission;
        private string _Order;
		#endregion
        #region Constructor

        public CreateRoleBinder()
        {
        }
            
		#endregion

        #region Properties

        public string Name
        {
            get { return _Name; }
            set { _Name = value; base.RaisePropertyChanged("Name"); }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; base.RaisePropertyChanged("Description"); }
        }

        public string Permission
        {
            get { return _Permission; }
            set { _Permission = value; base.RaisePropertyChanged("Permission"); }
        }

        public string Order
        {
            get { return _Order; }
            set { _Order = value; base.RaisePropertyChanged("Order"); }
        }

        #endregion
      
        #region Constants

        public const string PName = "NAME";
        public const string PDesc = "DESC";
        public const string PPermissions = "PERMISSIONS";
        public const string POrder = "ORDER";

        public string RName
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Name))
                    throw new MissingRequiredParameterException(PName);
                return Name;
            }
        }

        public string RPermission
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Permission))
                    throw new MissingRequiredParameterException(PPermissions);
                return Permission;
            }
        }

        #endregion
        #region Methods

        public override void Load(AmlParam p, IContext context)
        {
            // The base state is loaded before the four keys, in the same order that Save writes
            // them.
            base.Load(p, context);

            // No fallback value is passed to GetString, so missing required values are caught only
            // later, by RName and RPermission.
            Name = p.GetString(PName);
            Description = p.GetString(PDesc);
            Permission = p.GetString(PPermissions);
            Order = p.GetString(POrder);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Name is written even when empty. Permission is skipped only when blank or
            // whitespace, but Description and Order are skipped only when null or empty, so a
            // whitespace-only Description or Order is still stored.
            p.Set(PName, Name);
            if(!string.IsNullOrWhiteSpace(Permission)) p.Set(PPermissions, Permission);
            if (!string.IsNullOrEmpty(Description)) p.Set(PDesc, Description);
            if(!string.IsNullOrEmpty(Order)) p.Set(POrder, Order);
        }
        #endregion
    }
}
