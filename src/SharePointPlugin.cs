using AutoMate_Resources = AutoMate.Resources.Plugins.SharePoint.R;

namespace AutoMate.Plugins.SharePoint
{
    /// <summary>
    /// Plugin entry point; only the display group is overridden here.
    /// </summary>
    public class SharePointPlugin : PluginInfo
    {
        /// <summary>
        /// Gets the group under which this plugin falls.
        /// </summary>
        public override string Group => AutoMate_Resources.PluginGroup;
    }
}
