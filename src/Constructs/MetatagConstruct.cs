namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// This class represents the data fields for an individual metadata field used for Upload File. 
    /// Similar to the parameter/ name/ value UI controls, an instance of this class is setup using a name value pair.
    /// </summary>
    [SerializableClass]
    public class MetatagConstruct
    {
        /// <summary>
        /// Gets or sets the internal name of this metadata field.
        /// </summary>
        [SerializableProperty]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of this metadata field.
        /// </summary>
        [SerializableProperty]
        public string Value { get; set; }
    }
}
