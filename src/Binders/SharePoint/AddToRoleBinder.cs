/*
 * Holds the settings of a step that grants a role to a user or group on a site, list or list item,
 * and moves them between an AmlParam and bindable properties that raise change notifications. Load
 * picks the permission scope and the kind of principal from which keys are present, then reads
 * every value. Save writes back only the keys that the chosen scope and principal type need, so
 * the two methods must stay in step for a saved step to reload into the same state. RName is the
 * checked accessor for the role name.
 */
using System.Collections.Generic;
using System.Text;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class AddToRoleBinder : SessionControlBinder
    {
        /// <summary>
        /// Scope of the grant: Load sets it from which keys are present, and Save reads it to
        /// decide whether LIST and ITEMID are written.
        /// </summary>
        PermissionObject _PermissionTo;
        /// <summary>
        /// Chooses whether Add holds a group ID (ID key) or a user login (LOGIN key).
        /// </summary>
        UserType _userType;
        string _List;
        string _ItemId;
        string _Name;
        /// <summary>
        /// The principal to grant to, either a group ID or a login depending on _userType.
        /// </summary>
        string _Add;
        bool _CheckBreakRoleInheritance;
        bool _CheckCopyRoleAssignments;
        bool _CheckClearSubscopes;

        /// <summary>
        /// Keys in the AmlParam; ID and LOGIN both feed the single Add property, and the three flag
        /// keys are saved only when role inheritance is broken.
        /// </summary>
        public const string PName = "NAME",
            PList = "LIST",
            PItemId = "ITEMID",
            PId = "ID",
            PLogin = "LOGIN",
            PBreakRoleInheritance = "BREAKROLE",
            PCopyRoleAssignments = "COPYROLES",
            PClearSubscopes = "CLEARSUBSCOPES";

        public AddToRoleBinder() { }

        public PermissionObject PermissionTo
        {
            get { return _PermissionTo; }
            set { _PermissionTo = value; RaisePropertyChanged("PermissionTo"); }
        }

        public UserType userType
        {
            get { return _userType; }
            set { _userType = value; RaisePropertyChanged("userType"); }
        }

        public string List
        {
            get { return _List; }
            set { _List = value; RaisePropertyChanged("List"); }
        }

        public string ItemId
        {
            get { return _ItemId; }
            set { _ItemId = value; RaisePropertyChanged("ItemId"); }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; RaisePropertyChanged("Name"); }
        }

        public string Add
        {
            get { return _Add; }
            set { _Add = value; RaisePropertyChanged("Add"); }
        }
       

        public bool CheckBreakRoleInheritance
        {
            get { return _CheckBreakRoleInheritance; }
            set { _CheckBreakRoleInheritance = value; RaisePropertyChanged("CheckBreakRoleInheritance"); }
        }

        public bool CheckCopyRoleAssignments
        {
            get { return _CheckCopyRoleAssignments; }
            set { _CheckCopyRoleAssignments = value; RaisePropertyChanged("CheckCopyRoleAssignments"); }
        }

        public bool CheckClearSubscopes
        {
            get { return _CheckClearSubscopes; }
            set { _CheckClearSubscopes = value; RaisePropertyChanged("CheckClearSubscopes"); }
        }

        /// <summary>
        /// Only null fails here, so an empty NAME value passes through unchanged.
        /// </summary>
        public string RName
        {
            get
            {
                if (Name == null)
                    throw new MissingRequiredParameterException(PName);
                return Name;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // The scope comes from key presence alone: LIST with ITEMID means list item, LIST
            // alone means list, and no LIST means site.
            if (p.Has(PList))
            {
                if (p.Has(PItemId))
                    PermissionTo = PermissionObject.ListItem;
                else
                    PermissionTo = PermissionObject.List;
            }
            else
                PermissionTo = PermissionObject.Site;
            // List and ItemId are read whatever the scope, so an ITEMID without LIST is still
            // loaded, but Save drops it because the scope is Site.
            List = p.GetString(PList);
            ItemId = p.GetString(PItemId);
            Name = p.GetString(PName);
            // ID takes precedence over LOGIN: when both keys are present the group ID is used and
            // the login is ignored.
            if (p.Has(PId))
            {
                userType = UserType.GroupID;
                Add = p.GetString(PId);
            }
            else
            {
                userType = UserType.UserLogin;
                Add = p.GetString(PLogin);
            }
            CheckBreakRoleInheritance = p.GetBoolean(PBreakRoleInheritance);
            // Copying role assignments defaults to true when the key is absent; the other two
            // flags use the one-argument overload.
            CheckCopyRoleAssignments = p.GetBoolean(PCopyRoleAssignments, true);
            CheckClearSubscopes = p.GetBoolean(PClearSubscopes);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Example: scope List writes LIST only, ListItem writes LIST and ITEMID, and Site
            // writes neither, which matches how Load infers the scope back.
            if (PermissionTo != PermissionObject.Site)
            {
                p.Set(PList, List);
                if (PermissionTo == PermissionObject.ListItem)
                {
                    p.Set(PItemId, ItemId);
                }
            }
            p.Set(PName, Name);
            if (userType == UserType.GroupID)
                p.Set(PId, Add);
            else if (userType == UserType.UserLogin)
                p.Set(PLogin, Add);
            // The three inheritance flags are written only when breaking inheritance is on;
            // otherwise they are left out and a reload takes Load's defaults, so COPYROLES comes
            // back true even if it was false here. Each third argument matches the default Load
            // uses for that key.
            if (CheckBreakRoleInheritance)
            {
                p.Set(PBreakRoleInheritance, CheckBreakRoleInheritance, false);
                p.Set(PCopyRoleAssignments, CheckCopyRoleAssignments, true);
                p.Set(PClearSubscopes, CheckClearSubscopes, false);
            }
        }
    }
}
