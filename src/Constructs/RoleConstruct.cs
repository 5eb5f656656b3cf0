namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Role definition row; Permissions is a comma separated list of permission kind names.
    /// </summary>
    public class RoleConstruct
    {
        /// <summary>
        /// Gets or sets the name of the role.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the role.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the position of the role in the list of roles.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Gets or sets the kind of the role.
        /// </summary>
        public string RoleType { get; set; }

        /// <summary>
        /// Gets or sets the permissions of the role, separated by commas.
        /// </summary>
        public string Permissions { get; set; }
    }
}
