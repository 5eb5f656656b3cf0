using System.Linq;

using System.ComponentModel;

using Microsoft.SharePoint.Client;

using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Row for a permission checklist; change notification is raised for IsChecked only, so the
    /// other properties won't refresh a bound view.
    /// </summary>
    public class PermissionDataObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged( string propertyName )
        {
            // Guard so that raising with no subscribers does nothing instead of throwing.
            if( PropertyChanged != null )
            {
                PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

        public object EnumValue { get; set; }

        public string DisplayString { get; set; }

        /// <summary>
        /// Nullable so a tri-state checkbox can show an indeterminate state; it starts unchecked,
        /// not null.
        /// </summary>
        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            // Raised even when the value is unchanged.
            set { _isChecked = value; RaisePropertyChanged( "IsChecked" ); }
        }
    }

    /// <summary>
    /// An instance of this class represents all the fields on a permission.
    /// </summary>
    public class PermissionConstruct
    {
        /// <summary>
        /// Gets or sets the role assigned to the given permission.
        /// </summary>
        public string RoleName { get; set; }

        /// <summary>
        /// Gets or sets the login name of the user.
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the group.
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates whether to break the permissions inheritance from the parent scope.
        /// </summary>
        public bool BreakRoleInheritance { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates whether to copy the role assignments from the parent scope.
        /// </summary>
        public bool CopyRoleAssignments { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates whether to clear the sub scopes.
        /// </summary>
        public bool ClearSubscopes { get; set; }

        /// <summary>
        /// Gets or sets the type of object the permission is added to.
        /// </summary>
        public PermissionObject AddTo { get; set; }

        /// <summary>
        /// Gets or sets the list title.
        /// </summary>
        public string ListTitle { get; set; }

        /// <summary>
        /// Gets or sets the ID of the target list item.
        /// </summary>
        public int ListItemId { get; set; }
    }
}
