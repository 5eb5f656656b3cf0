using AutoMate.Core.Interfaces;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds the library, the folder, the new folder name, and an optional URL.
    /// </summary>
    public class RenameFolderBinder : SessionControlBinder
    {
        private string _Library;
        private string _Folder;
        private string _NewName;
        /// <summary>
        /// URL has no required accessor, unlike library, folder and new name.
        /// </summary>
        private string _URL;
        public const string PLibrary = "LIBRARY";
        public const string PFolder = "FOLDER";
        public const string PNewName = "NEWNAME";
        public const string PUrl = "URL";

        /// <summary>
        /// Library property
        /// </summary>
        public string Library { get { return _Library; } set { _Library = value; RaisePropertyChanged(nameof(Library)); } }

        /// <summary>
        /// Folder property
        /// </summary>
        public string Folder { get { return _Folder; } set { _Folder = value; RaisePropertyChanged(nameof(Folder)); } }

        /// <summary>
        /// New Name property
        /// </summary>
        public string NewName { get { return _NewName; } set { _NewName = value; RaisePropertyChanged(nameof(NewName)); } }

        /// <summary>
        /// URL property
        /// </summary>
        public string URL { get { return _URL; } set { _URL = value; RaisePropertyChanged(nameof(URL)); } }

        /// <summary>
        /// Required return type for Library
        /// </summary>
        public string RLibrary
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Library))
                    throw new MissingRequiredParameterException(PLibrary);
                return Library;
            }
        }

        /// <summary>
        /// Required return type for Folder
        /// </summary>
        public string RFolder
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Folder))
                    throw new MissingRequiredParameterException(PFolder);
                return Folder;
            }
        }

        /// <summary>
        /// Required return type for New Name
        /// </summary>
        public string RNewName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(NewName))
                    throw new MissingRequiredParameterException(PNewName);
                return NewName;
            }
        }

        /// <summary>
        /// Load method that determines the library, folder, and new folder name, and returns the folder URL
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            Library = p.GetString(PLibrary);
            Folder = p.GetString(PFolder);
            NewName = p.GetString(PNewName);
            URL = p.GetString(PUrl);
        }

        /// <summary>
        /// Save method that saves the library, folder, and new folder name, and returns the folder URL
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PLibrary, Library);
            p.Set(PFolder, Folder);
            p.Set(PNewName, NewName);

            // The URL is written only when it is non-empty, so an unset URL leaves no URL key.
            if(!string.IsNullOrEmpty(URL))
                p.Set(PUrl, URL);
        }
    }
}
