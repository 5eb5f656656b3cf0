namespace AutoMate.Plugins.SharePoint.Datasets
{
    /// <summary>
    /// Workflow instance row; all values, including dates and the ID, are held as text.
    /// </summary>
    public class WorkflowInstanceDataset
    {
        /// <summary>
        /// Gets or sets the workflow's name.
        /// </summary>
        public string WorkflowName { get; set; }

        public string Status { get; set; }

        public string InstanceCreated { get; set; }

        public string ID { get; set; }

        public string LastUpdated { get; set; }
    }
}
