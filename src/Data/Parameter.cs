using System;

namespace AutoMate.Plugins.SharePoint.Data
{
    /// <summary>
    /// This class represents the data fields for a parameter used in Send HTTP Get and Send HTTP Post
    /// </summary>
    [SerializableClass]
    public class Parameter
    {
        /// <summary>
        /// Plain name, value and type triple kept as strings so it serializes with the action.
        /// </summary>
        [SerializableProperty]
        public string Type { get; set; }

        [SerializableProperty]
        public string Name { get; set; }

        [SerializableProperty]
        public string Value { get; set; }
    }
}
