using System;
using AutoMate.Utilities.v11.Filter;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// A named entry: a list, a site template, or a file or folder of a library.
    /// </summary>
    public class ItemConstruct
    {
        /// <summary>
        /// Gets or sets the name of the entry.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the entry.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the server relative path of a file or folder.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets when a file or folder was last modified.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the size of a file in bytes.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets whether the entry is a file or a folder.
        /// </summary>
        public ItemType Type { get; set; }
    }
}
