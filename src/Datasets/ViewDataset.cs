namespace AutoMate.Plugins.SharePoint.Datasets
{
    /// <summary>
    /// Read back from a view; unlike ListDataset nothing is preset, so unset strings stay null and
    /// RowLimit defaults to 0.
    /// </summary>
    public class ViewDataset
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
        // Gets the view identifier.
        //
        public string ID { get; set; }

        //
        // Gets or sets a value that specifies whether the list view or its parent context is personal or shared.
        //
        public string Scope { get; set; }

        //
        // Gets or sets the query associated with this view.
        //
        public string ViewQuery { get; set; }

        //
        // Gets or sets the list view type.
        //
        public string ViewType { get; set; }
    }
}
