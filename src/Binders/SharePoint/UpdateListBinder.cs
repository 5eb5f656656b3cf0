/*
 * Maps a list-update action's settings between an AmlParam and bindable properties. Load calls the
 * base binder, which chooses session or custom provider, then reads each key and rebuilds
 * FieldList from the param's stored objects. Save calls the base binder to write the provider,
 * always writes LIST, and writes each other setting only when it differs from its empty or
 * DoesNotMatter default. It then replaces the stored objects with FieldList. RList is the checked
 * read of List that throws when it is blank.
 */
using AutoMate.Core.Interfaces;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using System.Collections.ObjectModel;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class UpdateListBinder : SessionControlBinder
    {
        private string _List;
        private string _Description;
        private string _NewTitle;
        /// <summary>
        /// DoesNotMatter is the default on load and is never written on save, so an untouched
        /// setting leaves its key absent.
        /// </summary>
        private LaunchOptionsDefault _QuickLaunch;
        private string _RemoveColumns;
        /// <summary>
        /// The three BoolFilter settings follow the same rule as QuickLaunch: DoesNotMatter means
        /// the key is omitted.
        /// </summary>
        private BoolFilter _EnableAttachment;
        private BoolFilter _EnableFolderCreation;
        private BoolFilter _EnableVersioning;
     
        /// <summary>
        /// Backing store for FieldList, created on first read of the property rather than in a
        /// constructor.
        /// </summary>
        private ObservableCollection<ColumnConstruct> _FieldList;

        public const string PList = "LIST";
        public const string PDesc = "DESC";
        public const string PRemoveColumns = "REMOVECOLUMNS";
        public const string PNewTitle = "NEWTITLE";
        public const string PQuickLaunch = "QUICKLAUNCH";
        public const string PEnableAttachments = "ENABLEATTACHMENTS";
        public const string PEnableFolderCreation = "ENABLEFOLDER";
        public const string PEnableVersioning = "ENABLEVERSIONING";

        /// <summary>
        /// List property
        /// </summary>
        public string List { get { return _List; } set { _List = value; RaisePropertyChanged(nameof(List)); } }

        /// <summary>
        /// Description property
        /// </summary>
        public string Description { get { return _Description; } set { _Description = value; RaisePropertyChanged(nameof(Description)); } }

        /// <summary>
        /// New Title property
        /// </summary>
        public string NewTitle { get { return _NewTitle; } set { _NewTitle = value; RaisePropertyChanged(nameof(NewTitle)); } }

        /// <summary>
        /// Quick Launch property
        /// </summary>
        public LaunchOptionsDefault QuickLaunch { get { return _QuickLaunch; } set { _QuickLaunch = value; RaisePropertyChanged(nameof(QuickLaunch)); } }

        /// <summary>
        /// Remove Columns property
        /// </summary>
        public string RemoveColumns { get { return _RemoveColumns; } set { _RemoveColumns = value; RaisePropertyChanged(nameof(RemoveColumns)); } }

        /// <summary>
        /// Enable Attachment property
        /// </summary>
        public BoolFilter EnableAttachment { get { return _EnableAttachment; } set { _EnableAttachment = value; RaisePropertyChanged(nameof(EnableAttachment)); } }

        /// <summary>
        /// Enable Folder Creation property
        /// </summary>
        public BoolFilter EnableFolderCreation { get { return _EnableFolderCreation; } set { _EnableFolderCreation = value; RaisePropertyChanged(nameof(EnableFolderCreation)); } }

        /// <summary>
        /// Enable Versioning property
        /// </summary>
        public BoolFilter EnableVersioning { get { return _EnableVersioning; } set { _EnableVersioning = value; RaisePropertyChanged(nameof(EnableVersioning)); } }

        /// <summary>
        /// FieldList property
        /// </summary>
        public ObservableCollection<ColumnConstruct> FieldList
        {
            // Creating the collection on demand means Load and Save never see null; after
            // FieldList = null, reading Count yields a fresh empty collection and 0.
            get
            {
                if (_FieldList == null)
                    _FieldList = new ObservableCollection<ColumnConstruct>();
                return _FieldList;
            }
            set
            {
                // Unlike the other setters, this one raises no property-changed notification, and
                // assigning the same instance does nothing.
                if (value != _FieldList)
                    _FieldList = value;
            }
        }

        /// <summary>
        /// Required return type for List
        /// </summary>
        public string RList
        {
            get
            {
                // Whitespace counts as missing, so a List of "  " throws with the key name LIST.
                if (string.IsNullOrWhiteSpace(List))
                    throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        /// <summary>
        /// Load method that gets the list, descriptions, removed and new columns, quick launch settings, attachment settings, and new column list for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            // The base load runs first so ProviderType is settled before this binder's own keys
            // are read.
            base.Load(p, context);
            List = p.GetString(PList);
            Description = p.GetString(PDesc);
            RemoveColumns = p.GetString(PRemoveColumns);
            NewTitle = p.GetString(PNewTitle);
            // Absent keys fall back to DoesNotMatter, matching Save's omission of that value, so a
            // load-then-save round trip keeps them absent.
            QuickLaunch = p.GetEnum(PQuickLaunch, LaunchOptionsDefault.DoesNotMatter);
            EnableAttachment = p.GetEnum(PEnableAttachments, BoolFilter.DoesNotMatter);
            EnableFolderCreation = p.GetEnum(PEnableFolderCreation, BoolFilter.DoesNotMatter);
            EnableVersioning = p.GetEnum(PEnableVersioning, BoolFilter.DoesNotMatter);

            // Clearing first keeps a second Load from appending the same columns again.
            FieldList.Clear();

            foreach (ColumnConstruct n in p.GetObjects<ColumnConstruct>())
            {
                FieldList.Add(n);
            }
        }

        /// <summary>
        /// Save method that saves the list settings, descriptions, removed and new columns, quick launch settings, attachment settings, and new column list for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // Stored objects are cleared on every save, even when FieldList is empty, so columns
            // removed in the editor do not survive from an earlier save.
            p.RemoveObjects();
            p.Set(PList, List);

            // IsNullOrEmpty is used here, so a whitespace-only description is still written, while
            // RList would reject the same value for List.
            if (!string.IsNullOrEmpty(Description))
                p.Set(PDesc, Description);

            if (!string.IsNullOrEmpty(RemoveColumns))
                p.Set(PRemoveColumns, RemoveColumns);

            if (!string.IsNullOrEmpty(NewTitle))
                p.Set(PNewTitle, NewTitle);

            if(QuickLaunch != LaunchOptionsDefault.DoesNotMatter)
                p.Set(PQuickLaunch, QuickLaunch);

            if (EnableAttachment != BoolFilter.DoesNotMatter)
                p.Set(PEnableAttachments, EnableAttachment);

            if (EnableFolderCreation != BoolFilter.DoesNotMatter)
                p.Set(PEnableFolderCreation, EnableFolderCreation);

            if (EnableVersioning != BoolFilter.DoesNotMatter)
                p.Set(PEnableVersioning, EnableVersioning);

            // An empty FieldList adds nothing, leaving the param with no objects after the earlier
            // RemoveObjects.
            if (FieldList.Count > 0)
            {
                p.AddObjects(FieldList);
            }
        }
    }
}
