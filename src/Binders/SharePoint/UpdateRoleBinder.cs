using AutoMate.Core.Interfaces;
using System;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds settings for updating a role: its current name, an optional new name, a description,
    /// permissions and an order.
    /// </summary>
    public class UpdateRoleBinder : SessionControlBinder
    {
        private string _Name;
        private string _NewName;
        private string _Description;
        private string _Permission;
        private string _Order;
        public const string PName = "NAME";
        public const string PNewName = "NEWNAME";
        public const string PDesc = "DESC";
        public const string PPermissions = "PERMISSIONS";
        public const string POrder = "ORDER";
        /// <summary>
        /// This public field holds the PermissionTypes enum type.
        /// </summary>
        public Type T = typeof(Actions.PermissionTypes);

        /// <summary>
        /// Name property
        /// </summary>
        public string Name { get { return _Name; } set { _Name = value; RaisePropertyChanged(nameof(Name)); } }

        /// <summary>
        /// New Name property
        /// </summary>
        public string NewName { get { return _NewName; } set { _NewName = value; RaisePropertyChanged(nameof(NewName)); } }

        /// <summary>
        /// Description property
        /// </summary>
        public string Description { get { return _Description; } set { _Description = value; RaisePropertyChanged(nameof(Description)); } }

        /// <summary>
        /// Permission property
        /// </summary>
        public string Permission
        {
            // Permissions and order are kept as raw text, and this class does not parse them.
            get { return _Permission; }
            set { _Permission = value; RaisePropertyChanged(nameof(Permission)); }
        }

        /// <summary>
        /// Order property
        /// </summary>
        public string Order
        {
            get { return _Order; }
            set { _Order = value; RaisePropertyChanged(nameof(Order)); }
        }

        /// <summary>
        /// Required return type for Name
        /// </summary>
        public string RName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Name))
                    throw new MissingRequiredParameterException(PName);
                return Name;
            }
        }

        /// <summary>
        /// Required return type for New Name
        /// </summary>
        public string RNewName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(NewName))
                    throw new MissingRequiredParameterException(PNewName);
                return NewName;
            }
        }


        /// <summary>
        /// Load method that determines the name, description, and order for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            Name = p.GetString(PName);
            NewName = p.GetString(PNewName);
            Description = p.GetString(PDesc);
            Permission = p.GetString(PPermissions);
            Order = p.GetString(POrder);
        }

        /// <summary>
        /// Save method that saves the name, description, and order for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PName, Name);

            if (!string.IsNullOrEmpty(NewName))
                p.Set(PNewName, NewName);

            // Permissions use a whitespace check, while the other optional fields use an empty
            // check, so "  " is saved for those fields but not for permissions.
            if (!string.IsNullOrWhiteSpace(Permission))
                p.Set(PPermissions, Permission);

            if (!string.IsNullOrEmpty(Description))
                p.Set(PDesc, Description);

            if (!string.IsNullOrEmpty(Order))
                p.Set(POrder, Order);
        }
    }
}
