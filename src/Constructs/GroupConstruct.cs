namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Group row; the Id is text here, while PermissionConstruct holds a group ID as an int.
    /// </summary>
    public class GroupConstruct
    {
        /// <summary>
        /// Gets or sets the identifier of the associated group.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the title of the associated group.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the title of the group owner.
        /// </summary>
        public string OwnerTitle { get; set; }

        /// <summary>
        /// Gets or sets the description of the associated group.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the current user's role in reference to the associated group.
        /// </summary>
        public string RoleType { get; set; }
    }
}
