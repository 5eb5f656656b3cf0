namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Sub-site row, and the settings a new or updated sub-site takes.
    /// </summary>
    public class SiteConstruct
    {
        /// <summary>
        /// Gets or sets the identifier of the site.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the title of the site.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of the site.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the site's URL, relative to its parent for a new site.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the language of the site, as a locale id or a Languages name.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets when the site was created.
        /// </summary>
        public string Created { get; set; }

        /// <summary>
        /// Gets or sets the name of the web template a new site is made from.
        /// </summary>
        public string WebTemplate { get; set; }

        /// <summary>
        /// Gets or sets whether a new site inherits its parent's permissions.
        /// </summary>
        public bool UseSamePermissionsAsParentSite { get; set; }
    }
}
