using System;

namespace AutoMate.Plugins.SharePoint.Datasets
{
    /// <summary>
    /// Represents a dataset containing information about a attachment to a list item.
    /// </summary>
    public class AttachmentDataset
    {
        /// <summary>
        /// Gets or sets the friendly URL path of the specified attachment.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the server-relative URL of the specified attachment.
        /// </summary>
        public string ServerRelativeUrl { get; set; }

        /// <summary>
        /// Gets or sets a DateTime object that specifies when the file was last modified.
        /// </summary>
        public string Modified { get; set; }

        /// <summary>
        /// Gets or sets a DateTime object that specifies when the file was created.
        /// </summary>
        public string Created { get; set; }

        /// <summary>
        /// Every field starts as an empty string so a dataset with nothing filled in never yields
        /// null values; dates are kept as text.
        /// </summary>
        public AttachmentDataset()
        {
            Name = string.Empty;
            ServerRelativeUrl = string.Empty;
            Created = string.Empty;
            Modified = string.Empty;
        }
    }
}
