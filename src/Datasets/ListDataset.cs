using System.Collections.Generic;

using Microsoft.SharePoint.Client;

namespace AutoMate.Plugins.SharePoint.Datasets
{
    /// <summary>
    /// Base for ListConstruct, which inherits these fields and their empty defaults.
    /// </summary>
    public class ListDataset
    {
        /// <summary>
        /// List's title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// List's description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// List's created date.
        /// </summary>
        public string Created { get; set; }

        /// <summary>
        /// List's modified date.
        /// </summary>
        public string Modified { get; set; }

        /// <summary>
        /// List's item count.
        /// </summary>
        public string ItemCount { get; set; }

        /// <summary>
        /// List's identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// List's parent web site.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// List's base template.
        /// </summary>
        public string BaseTemplate { get; set; }

        /// <summary>
        /// List's base type.
        /// </summary>
        public string BaseType { get; set; }

        /// <summary>
        /// Empty strings, not null, so unset fields read as blank; ItemCount and dates are text
        /// rather than numbers or DateTime.
        /// </summary>
        public ListDataset()
        {
            Title = string.Empty;
            Description = string.Empty;
            Created = string.Empty;
            Modified = string.Empty;
            ItemCount = string.Empty;
            Id = string.Empty;
            Parent = string.Empty;
            BaseTemplate = string.Empty;
            BaseType = string.Empty;
        }
    }
}
