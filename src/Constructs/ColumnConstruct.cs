namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// An instance of this class represents all the fields for a given column.
    /// </summary>
    [SerializableClass]
    public class ColumnConstruct
    {
        /// <summary>
        /// Gets or sets the schema xml of this column.
        /// </summary>
        [SerializableProperty]
        public string SchemaXml { get; set; }

        /// <summary>
        /// Gets or sets whether or not to add this column to the default view of the list.
        /// </summary>
        [SerializableProperty]
        public bool AddToDefaultView { get; set; }
    }
}
