/*
 * Holds the fields of one search result, each kept as a string, including the size and the
 * document flag.
 */
namespace AutoMate.Plugins.SharePoint.Constructs
{
    public class SearchResultConstruct
    {
        public string Title { get; set; }

        public string Author { get; set; }

        public string Write { get; set; }

        public string Path { get; set; }

        public string Size { get; set; }

        public string IsDocument { get; set; }

        public string SiteName { get; set; }
    }
}
