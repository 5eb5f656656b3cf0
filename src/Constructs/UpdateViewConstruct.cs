using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Same shape as ViewConstruct except IsDefaultView is a BoolFilter, so an update can leave the
    /// default-view flag as it is instead of forcing true or false.
    /// </summary>
    public class UpdateViewConstruct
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
        public BoolFilter IsDefaultView { get; set; }

        //
        // Gets or sets the query associated with this view.
        //
        public string Query { get; set; }
    }
}
