namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// An instance of this class represents all the fields for a single cell.
    /// </summary>
    [SerializableClass]
    public class CellDataConstruct
    {
        /// <summary>
        /// Gets or sets the internal name of the column.
        /// </summary>
        [SerializableProperty]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value to put in this cell.
        /// </summary>
        [SerializableProperty]
        public string Value { get; set; }
    }
}
