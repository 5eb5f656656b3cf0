/*
 * Holds a workflow's name, description, type, identifier and platform type, all kept as strings.
 */
namespace AutoMate.Plugins.SharePoint.Datasets
{
    public class WorkflowDataset
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string WorkflowType { get; set; }

        public string ID { get; set; }

        public string PlatformType { get; set; }
    }
}
