/*
 * Holds the settings for creating or changing a list: the inherited ListDataset fields plus a new
 * title, columns and flags kept as strings.
 */
using System.Collections.Generic;

using Microsoft.SharePoint.Client;

using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Datasets;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    public class ListConstruct : ListDataset
    {
        public string NewTitle { get; set; }

        public string QuickLaunch { get; set; }

        /// <summary>
        /// Each entry carries a column's schema XML and its default-view flag.
        /// </summary>
        public List<ColumnConstruct> Fields { get; set; }

        public string RemoveColumns { get; set; }

        public string EnableAttachments { get; set; }

        public string EnableFolderCreation { get; set; }

        public string EnableVersioning { get; set; }
    }
}
