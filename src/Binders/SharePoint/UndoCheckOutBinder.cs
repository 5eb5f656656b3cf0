using AutoMate.Core.Interfaces;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds the URL of the file whose checkout is undone.
    /// </summary>
    public class UndoCheckOutBinder : SessionControlBinder
    {
        private string _URL;
        public const string PUrl = "URL";

        /// <summary>
        /// URL property
        /// </summary>
        public string URL { get { return _URL; } set { _URL = value; RaisePropertyChanged(nameof(URL)); } }

        /// <summary>
        /// Required return type for URL
        /// </summary>
        public string RUrl
        {
            get
            {
                // Null, empty or whitespace input reports the URL parameter as missing.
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
            URL = p.GetString(PUrl);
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
        }
    }
}
