using AutoMate.Core.Interfaces;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds the local source, the target URL and the overwrite choice for a file upload.
    /// </summary>
    public class UploadFileBinder : SessionControlBinder
    {
        private string _Source;
        private string _URL;
        private bool _IsOverwrite;

        public const string PUrl = "URL";
        public const string PSource = "SOURCE";
        public const string POverwrite = "OVERWRITE";

        /// <summary>
        /// Source property
        /// </summary>
        public string Source { get { return _Source; } set { _Source = value; RaisePropertyChanged(nameof(Source)); } }

        /// <summary>
        /// URL property
        /// </summary>
        public string URL { get { return _URL; } set { _URL = value; RaisePropertyChanged(nameof(URL)); } }

        /// <summary>
        /// IsOverwrite property
        /// </summary>
        public bool IsOverwrite { get { return _IsOverwrite; } set { _IsOverwrite = value; RaisePropertyChanged(nameof(IsOverwrite)); } }

        /// <summary>
        /// Required return type for Source
        /// </summary>
        public string RSource
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Source))
                    throw new MissingRequiredParameterException(PSource);
                return Source;
            }
        }

        /// <summary>
        /// Required return type for URL
        /// </summary>
        public string RURL
        {
            get
            {
                if (string.IsNullOrWhiteSpace(URL))
                    throw new MissingRequiredParameterException(PUrl);
                return URL;
            }
        }

        /// <summary>
        /// Load method that extends the session and creates the necessary file for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            URL = p.GetString(PUrl);
            Source = p.GetString(PSource);
            // With no default given here, a missing OVERWRITE key loads as whatever GetBoolean
            // returns by default.
            IsOverwrite = p.GetBoolean(POverwrite);
        }

        /// <summary>
        /// Save method that saves the session and returns the URL for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSource, Source);
            p.Set(PUrl, URL);
            // false is passed as the default, matching the unset case in Load.
            p.Set(POverwrite, IsOverwrite, false);
        }
    }
}
