using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// UI Binder for CreateListActivity
    /// </summary>
    public class CreateListBinder : SessionControlBinder
    {
        #region Data Members

        private string _List;
        private string _Description;
        private ListTemplateTypes _TemplateType;
        private LaunchOptions _LaunchOption;
        private bool _EnableAttachments;
        private bool _EnableFolderCreate;
        private bool _EnableVersioning;

        private ObservableCollection<ColumnConstruct> _TemplateTypes = null;
        private ObservableCollection<ColumnConstruct> _FieldList = null;

        #endregion

        /// <summary>
        /// These keys name the saved settings, so renaming one stops steps saved earlier from
        /// loading that value.
        /// </summary>
        public const string PList = "LIST";
        public const string PDesc = "DESC";
        public const string PTemplateType = "TEMPLATETYPE";
        public const string PQuickLaunch = "QUICKLAUNCH";
        public const string PEnableAttachments = "ENABLEATTACHMENTS";
        public const string PEnableFolderCreation = "ENABLEFOLDER";
        public const string PEnableVersioning = "ENABLEVERSIONING";

        /// <summary>
        /// Save omits the template type when it equals this default, and Load falls back to it when
        /// the key is absent, so the two must stay in step.
        /// </summary>
        public const ListTemplateTypes Default_TemplateType = ListTemplateTypes.GenericList;
        /// <summary>
        /// Save omits the launch option when it equals this default, and Load falls back to it when
        /// the key is absent.
        /// </summary>
        public const LaunchOptions Default_QuickLaunch = LaunchOptions.DefaultValue;

        #region Constructors

        public CreateListBinder()
            : base()
        { }


        #endregion

        #region Properties

        /// <summary>
        /// Get or set the List
        /// </summary>
        public String List
        {
            get
            {
                return this._List;
            }
            set
            {
                this._List = value;
                RaisePropertyChanged("List");
            }
        }

        /// <summary>
        /// Get or set the Description
        /// </summary>
        public String Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// Get or set the Template Type
        /// </summary>
        public ListTemplateTypes TemplateType
        {
            get
            {
                return this._TemplateType;
            }
            set
            {
                this._TemplateType = value;
                RaisePropertyChanged("TemplateType");
            }
        }

        /// <summary>
        /// Get or set if the list will be added to the quick launch menu
        /// </summary>
        public LaunchOptions LaunchOption
        {
            get
            {
                return this._LaunchOption;
            }
            set
            {
                this._LaunchOption = value;
                RaisePropertyChanged("LaunchOption");
            }
        }

        /// <summary>
        /// Get or set if attachments are enabled
        /// </summary>
        public Boolean EnableAttachments
        {
            get
            {
                return this._EnableAttachments;
            }
            set
            {
                this._EnableAttachments = value;
                RaisePropertyChanged("EnableAttachments");
            }
        }

        /// <summary>
        /// Get or set if Folder creation is enabled
        /// </summary>
        public Boolean EnableFolderCreate
        {
            get
            {
                return this._EnableFolderCreate;
            }
            set
            {
                this._EnableFolderCreate = value;
                RaisePropertyChanged("EnableFolderCreate");
            }
        }


        /// <summary>
        /// Get or set if versioning is enabled
        /// </summary>
        public Boolean EnableVersioning
        {
            get
            {
                return this._EnableVersioning;
            }
            set
            {
                this._EnableVersioning = value;
                RaisePropertyChanged("EnableVersioning");
            }
        }

        /// <summary>
        /// Get or set collection of Template Types
        /// </summary>
        public ObservableCollection<ColumnConstruct> TemplateTypes
        {
            // Created on first read, so the UI can bind to this collection before anything fills
            // it.
            get
            {
                if (this._TemplateTypes == null)
                    this._TemplateTypes = new ObservableCollection<ColumnConstruct>();
                return this._TemplateTypes;
            }
            // Replacing the collection raises no change notice, so bindings keep the old instance
            // until they read the property again.
            set
            {
                if (this._TemplateTypes != value)
                    this._TemplateTypes = value;
            }
        }

        /// <summary>
        /// Get or set collection of FieldList
        /// </summary>
        public ObservableCollection<ColumnConstruct> FieldList
        {
            // Created on first read, so Load can clear and fill it without a null check.
            get
            {
                if (this._FieldList == null)
                    this._FieldList = new ObservableCollection<ColumnConstruct>();
                return this._FieldList;
            }
            set
            {
                if (this._FieldList != value)
                    this._FieldList = value;
            }
        }


        /// <summary>
        /// Get required List
        /// </summary>
        /// <exception cref="MissingRequiredParameterException"></exception>
        public String RList
        {
            // Read when the step runs; a null, empty or whitespace-only name throws with the LIST
            // key so the missing setting can be named.
            get
            {
                if (String.IsNullOrWhiteSpace(this.List))
                    throw new MissingRequiredParameterException(PList);
                return this.List;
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
            // The base class loads the session settings shared by all these steps before this
            // class reads its own keys.
            base.Load(p, context);

            //Get the parameters
            this.List = p.GetString(PList);
            this.Description = p.GetString(PDesc);
            this.TemplateType = p.GetEnum(PTemplateType, Default_TemplateType);
            this.LaunchOption = p.GetEnum(PQuickLaunch, Default_QuickLaunch);
            this.EnableAttachments = p.GetBoolean(PEnableAttachments);
            this.EnableFolderCreate = p.GetBoolean(PEnableFolderCreation);
            this.EnableVersioning = p.GetBoolean(PEnableVersioning);

            //Load the saved field objects
            this.FieldList.Clear();
            foreach (ColumnConstruct column in p.GetObjects<ColumnConstruct>())
            {
                this.FieldList.Add(column);
            }

        }

        /// <summary>
        /// Binder override. Called when a binder is closed. Save UI configuration to AML
        /// </summary>
        /// <param name="p">Parameter container</param>
        /// <param name="context">AML Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            // The base class saves the shared session settings before this class writes its own
            // keys.
            base.Save(p, context);

            //Clear out any previously saved objects
            p.RemoveObjects();

            //Set the parameters
            p.Set(PList, this.List);
            // An empty description is not written, and Load then reads the key as absent.
            if (!String.IsNullOrEmpty(this.Description))
                p.Set(PDesc, this.Description);
            if (this.TemplateType != Default_TemplateType)
                p.Set(PTemplateType, this.TemplateType);
            if (this.LaunchOption != Default_QuickLaunch)
                p.Set(PQuickLaunch, this.LaunchOption);
            // The third argument is passed as false for each flag, so Load's plain GetBoolean must
            // keep reading the missing key the same way.
            p.Set(PEnableAttachments, this.EnableAttachments, false);
            p.Set(PEnableFolderCreation, this.EnableFolderCreate, false);
            p.Set(PEnableVersioning, this.EnableVersioning, false);

            //Now save the objects collection
            if (this.FieldList.Count > 0)
            {
                p.AddObjects(this.FieldList);
            }
        }

        #endregion
    }
}
