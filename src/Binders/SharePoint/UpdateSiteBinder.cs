using AutoMate.Core.Interfaces;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds the site URL and an optional new title and description.
    /// </summary>
    public class UpdateSiteBinder : SessionControlBinder
    {
        private string _URL;
        private string _Title;
        private string _Description;

        public const string PUrl = "URL";
        public const string PTitle = "TITLE";
        public const string PDesc = "DESC";

        /// <summary>
        /// URL property
        /// </summary>
        public string URL { get { return _URL; } set { _URL = value; RaisePropertyChanged(nameof(URL)); } }

        /// <summary>
        /// Title property
        /// </summary>
        public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(nameof(Title)); } }

        /// <summary>
        /// Description property
        /// </summary>
        public string Description { get { return _Description; } set { _Description = value; RaisePropertyChanged(nameof(Description)); } }

        /// <summary>
        /// Required return type for URL
        /// </summary>
        public string RURL
        {
            get
            {
                // Only the URL is required. Title and description may stay empty.
                if (string.IsNullOrWhiteSpace(URL))
                    throw new MissingRequiredParameterException(PUrl);
                return URL;
            }
        }

        /// <summary>
        /// Load method that extends the session and gets the URL for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            Title = p.GetString(PTitle);
            URL = p.GetString(PUrl);
            Description = p.GetString(PDesc);
        }

        /// <summary>
        /// Save method that saves the URL for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PUrl, URL);

            // An empty title or description is not written, so it reloads as the empty result of
            // GetString.
            if (!string.IsNullOrEmpty(Title))
                p.Set(PTitle, Title);

            if (!string.IsNullOrEmpty(Description))
                p.Set(PDesc, Description);
        }
    }
}
