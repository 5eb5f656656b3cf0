using System;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// UI Binder for CreateFolderActivity
    /// </summary>
    public class CreateFolderBinder : SessionControlBinder
    {
        #region Data Members

        private string _Library;
        private string _Folder;
        private string _URL;

        #endregion

        public const string PUrl = "URL";
        public const string PLibrary = "LIBRARY";
        public const string PFolder = "FOLDER";
        #region Constructors

        public CreateFolderBinder()
            : base()
        { }


        #endregion

        #region Properties

        /// <summary>
        /// Get or set the Library
        /// </summary>
        public String Library
        {
            get
            {
                return this._Library;
            }
            set
            {
                this._Library = value;
                RaisePropertyChanged("Library");
            }
        }
        /// <summary>
        /// Get or set the Folder
        /// </summary>
        public String Folder
        {
            get
            {
                return this._Folder;
            }
            set
            {
                this._Folder = value;
                RaisePropertyChanged("Folder");
            }
        }

        /// <summary>
        /// Get or store the Site URL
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
        /// Get required Library
        /// </summary>
        /// <exception cref="MissingRequiredParameterException"></exception>
        public String RLibrary
        {
            get
            {
                // Library and folder are both needed when the step runs; a null or whitespace-only
                // value throws with its key.
                if (String.IsNullOrWhiteSpace(this.Library))
                    throw new MissingRequiredParameterException(PLibrary);
                return this.Library;
            }
        }

        /// <summary>
        /// Get required Folder
        /// </summary>
        /// <exception cref="MissingRequiredParameterException"></exception>
        public String RFolder
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this.Folder))
                    throw new MissingRequiredParameterException(PFolder);
                return this.Folder;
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
            this.Library = p.GetString(PLibrary);
            this.Folder = p.GetString(PFolder);
            // URL is optional; it is only saved when not empty, so here it may come back null.
            this.URL = p.GetString(PUrl);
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
            p.Set(PLibrary, this.Library);
            p.Set(PFolder, this.Folder);
            if (!String.IsNullOrEmpty(this.URL))
                p.Set(PUrl, this.URL);
        }

        #endregion
    }
}
