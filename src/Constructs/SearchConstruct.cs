using System.Linq;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// RowLimit defaults to 0 when unset; this class does not check that it is positive.
    /// </summary>
    public class SearchConstruct
    {
        /// <summary>
        /// Gets or sets the search query to be sent.
        /// </summary>
        public string Query { get; set; }

        /// <summary>
        /// Gets or sets the desired number of results.
        /// </summary>
        public int RowLimit { get; set; }

        /// <summary>
        /// Gets or sets whether to collapse multiple results from the same original document.
        /// </summary>
        public bool TrimDuplicates { get; set; }
    }
}
