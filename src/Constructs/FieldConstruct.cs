using System;


using Microsoft.SharePoint.Client;

using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Every field, including Required, is a string, so the caller must convert the values.
    /// </summary>
    public class FieldConstruct
    {
        /// <summary>
        /// Gets or sets the desired internal name for this field.
        /// </summary>
        public string InternalName { get; set; }

        /// <summary>
        /// Gets or sets the display name for this field.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the type of this field.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets whether to require a value for this field.
        /// </summary>
        public string Required { get; set; }
    }
}
