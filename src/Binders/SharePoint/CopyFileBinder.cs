using System;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// UI Binder for CopyFileActivity
    /// </summary>
    public class CopyFileBinder : SessionControlBinder
    {
        #region Data Members

        private string _URL;
        private string _Destination;
        private bool _EnableOverwrite;

        #endregion

        #region Constants

        public const string PUrl = "URL";
        public const string PDestination = "DESTINATION";
        public const string POverwrite = "OVERWRITE";

        #endregion

        #region Constructors

        public CopyFileBinder()
            : base()
        { }


        #endregion

        #region Properties

        /// <summary>
        /// Get or set the URL
        /// </summary>
        public String URL
        {
            get
            {
                return this._URL;
            }
            set
            {
                this._URL = value;
                // The change notice uses the "URL" key constant, which matches the property name
                // only because both read URL.
                RaisePropertyChanged(PUrl);
            }
        }

        /// <summary>
        /// Get or set the Destination
        /// </summary>
        public String Destination
        {
            get
            {
                return this._Destination;
            }
            set
            {
                this._Destination = value;
                RaisePropertyChanged("Destination");
            }
        }

        /// <summary>
        /// Get or set if existing files should be overwritten
        /// </summary>
        public Boolean EnableOverwrite
        {
            get
            {
                return this._EnableOverwrite;
            }
            set
            {
                this._EnableOverwrite = value;
                RaisePropertyChanged("EnableOverwrite");
            }
        }

        /// <summary>
        /// Get required URL
        /// </summary>
        /// <exception cref="MissingRequiredParameterException"></exception>
        public String RURL
        {
            get
            {
                // Source and destination are both needed when the step runs; a null or
                // whitespace-only value throws with its key.
                if (String.IsNullOrWhiteSpace(this.URL))
                    throw new MissingRequiredParameterException(PUrl);
                return this.URL;
            }
        }

        /// <summary>
        /// Get required Destination
        /// </summary>
        /// <exception cref="MissingRequiredParameterException"></exception>
        public String RDestination
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this.Destination))
                    throw new MissingRequiredParameterException(PDestination);
                return this.Destination;
            }
        }
        #endregion


        #region Binder Methods

        /// <summary>
        /// Binder override. Load UI with the parameters passed from AML
        /// </summary>
        /// <param name="p">Parameters containing Binder settings</param>
        /// <param name="context">AML Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            // The base class loads the shared session settings first.
            base.Load(p, context);

            //Get the parameters
            this.URL = p.GetString(PUrl);
            this.Destination = p.GetString(PDestination);
            // A missing OVERWRITE key loads through GetBoolean's own default, so older steps keep
            // their earlier behaviour.
            this.EnableOverwrite = p.GetBoolean(POverwrite);
        }

        /// <summary>
        /// Binder override. Called when a binder is closed. Save UI configuration to AML
        /// </summary>
        /// <param name="p">Parameter container</param>
        /// <param name="context">AML Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            //Set the parameters
            p.Set(PUrl, this.URL);
            p.Set(PDestination, this.Destination);
            // The third argument is passed as false for the overwrite flag, in the same form as
            // the other binders' flags.
            p.Set(POverwrite, this.EnableOverwrite, false);
        }

        #endregion
    }
}
