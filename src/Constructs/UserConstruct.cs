namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Group member row; a user to add or remove is named by login, e-mail or id.
    /// </summary>
    public class UserConstruct
    {
        /// <summary>
        /// Gets or sets the identifier of the user.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the display name of the user.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the e-mail address of the user.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the login name of the user.
        /// </summary>
        public string LoginName { get; set; }
    }
}
