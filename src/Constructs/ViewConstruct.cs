namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Input for creating a view; IsDefaultView is a plain bool, so every new view states whether
    /// it is the default.
    /// </summary>
    public class ViewConstruct
    {
        //
        // Gets or sets the display name of this schema.
        //
        public string Title { get; set; }

        //
        // Gets or sets the string of ordered view fields.
        //
        public string ViewFields { get; set; }

        //
        // Gets or sets the number of items to display on a page.
        //
        public int RowLimit { get; set; }

        //
        // Gets or sets whether this list view is the default view.
        //
        public bool IsDefaultView { get; set; }

        //
        // Gets or sets the query associated with this view.
        //
        public string Query { get; set; }
    }
}
