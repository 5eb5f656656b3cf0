/*
 * Holds the settings of a two-mode file transfer in which local files are the SOURCE and remote
 * files the DEST, the reverse of the download binder, and maps them to and from an AmlParam.
 * Multiple mode adds subfolder, overwrite, case, exclusion, date, archive-flag and attribute
 * filters plus a list of name/value metatags. Single mode uses only SOURCE, URL and OVERWRITE.
 * Load reads every key whatever the mode, and Save writes only the active mode's keys. The
 * constructor creates the child binders and the metatag collection, and Load fills them in place.
 */
using AutoMate.Core.Attributes;
using AutoMate.Core.Exceptions;
using AutoMate.Core.Interfaces;
using AutoMate.Core.Models;
using AutoMate.Plugins.Utilities;
using AutoMate.Core.Utilities;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class UploadFilesBinder : SessionControlBinder
    {
        private UploadType _UploadType;
        private string _RemoteFiles;
        private string _LocalFiles;
        private string _ResultDataset;
        private string _Source;
        private string _URL;
        private bool _IsOverwrite;
        private bool _IncludeSubFolders;
        private bool _PreserveFolderStructure;
        private bool _OverwriteIfExist;
        private bool _MatchCase;
        private string _ExcludeMask;
        private bool _ExcludeRegularExpression;
        private bool _HasIfNewerThan;
        private bool _HasIfOlderThan;
        private bool _ResetArchiveFlag;

        private const string PUploadType = "UPLOADTYPE";

        private const string PSource = "SOURCE";

        private const string PDestination = "DEST";

        private const string PResultDataset = "RESULTDATASET";

        public const string PUrl = "URL";

        /// <summary>
        /// Same key text as PSource, so Load puts the stored SOURCE value into both LocalFiles and
        /// Source, and each mode's Save writes its own property back to that key.
        /// </summary>
        public const string PSingleSource = "SOURCE";

        public const string POverwrite = "OVERWRITE";

        private const string PIncludeSubFolders = "SUBFOLDERS";

        private const string PPreserveFolderStructure = "KEEPFOLDERSTRUCT";

        /// <summary>
        /// Same text as POverwrite; IsOverwrite and OverwriteIfExist are both loaded from the one
        /// OVERWRITE value.
        /// </summary>
        private const string POverwriteIfExist = "OVERWRITE";

        private const string PMatchCase = "MATCHCASE";

        private const string PExcludeMask = "EXCLUDE";

        private const string PExcludeRegularExpression = "RE";

        private const string PIfNewerThan = "ISNEWERTHAN";

        private const string PIfOlderThan = "ISOLDERTHAN";

        public const string PResetArchiveFlag = "ARCHIVETURNOFF";

        private const string PAttributeFilter = "ATTRFILTER";

        /// <summary>
        /// Backing field for MetatagList; it can be null only until the getter next runs.
        /// </summary>
        private ObservableCollection<MetatagConstruct> _MetatagList;

        /// <summary>
        /// Creates every child object that Load writes into, so Load can run on a fresh instance.
        /// AttributesBinder and the date binders have private setters and are never replaced.
        /// </summary>
        public UploadFilesBinder()
        {
            AttributesBinder = new FileAttributesBinder();
            IfNewerThan = new DateTimeBinder();
            IfOlderThan = new DateTimeBinder();
            MetatagList = new ObservableCollection<MetatagConstruct>();
        }
        public UploadType UploadType
        {
            get { return _UploadType; }
            set { _UploadType = value; RaisePropertyChanged("UploadType"); }
        }
        public string RemoteFiles
        {
            get { return _RemoteFiles; }
            set { _RemoteFiles = value; RaisePropertyChanged("RemoteFiles"); }
        }
        public string LocalFiles
        {
            get { return _LocalFiles; }
            set { _LocalFiles = value; RaisePropertyChanged("LocalFiles"); }
        }
        public string ResultDataset
        {
            get { return _ResultDataset; }
            set { _ResultDataset = value; RaisePropertyChanged("ResultDataset"); }
        }
        public string Source
        {
            get { return _Source; }
            set { _Source = value; RaisePropertyChanged("Source"); }
        }
        public string URL
        {
            get { return _URL; }
            set { _URL = value; RaisePropertyChanged(PUrl); }
        }
        public bool IsOverwrite
        {
            get { return _IsOverwrite; }
            set { _IsOverwrite = value; RaisePropertyChanged("IsOverwrite"); }
        }
        public bool IncludeSubFolders
        {
            get { return _IncludeSubFolders; }
            set { _IncludeSubFolders = value; RaisePropertyChanged("IncludeSubFolders"); }
        }
        public bool PreserveFolderStructure
        {
            get { return _PreserveFolderStructure; }
            set { _PreserveFolderStructure = value; RaisePropertyChanged("PreserveFolderStructure"); }
        }
        public bool OverwriteIfExist
        {
            get { return _OverwriteIfExist; }
            set { _OverwriteIfExist = value; RaisePropertyChanged("OverwriteIfExist"); }
        }
        public bool MatchCase
        {
            get { return _MatchCase; }
            set { _MatchCase = value; RaisePropertyChanged("MatchCase"); }
        }
        public string ExcludeMask
        {
            get { return _ExcludeMask; }
            set { _ExcludeMask = value; RaisePropertyChanged("ExcludeMask"); }
        }
        public bool ExcludeRegularExpression
        {
            get { return _ExcludeRegularExpression; }
            set { _ExcludeRegularExpression = value; RaisePropertyChanged("ExcludeRegularExpression"); }
        }

        public bool HasIfNewerThan
        {
            get { return _HasIfNewerThan; }
            set { _HasIfNewerThan = value; RaisePropertyChanged("HasIfNewerThan"); }
        }
        public DateTimeBinder IfNewerThan
        {
            get;
            private set;
        }

        public bool HasIfOlderThan
        {
            get { return _HasIfOlderThan; }
            set { _HasIfOlderThan = value; RaisePropertyChanged("HasIfOlderThan"); }
        }
        public DateTimeBinder IfOlderThan
        {
            get;
            private set;
        }
        public bool ResetArchiveFlag
        {
            get { return _ResetArchiveFlag; }
            set { _ResetArchiveFlag = value; RaisePropertyChanged("ResetArchiveFlag"); }
        }
        public FileAttributesBinder AttributesBinder
        {
            get;
            private set;
        }

        /// <summary>
        /// The getter recreates an empty collection when the field is null, so callers never get
        /// null. The setter skips an identical reference and, unlike the other properties, raises
        /// no change notification.
        /// </summary>
        public ObservableCollection<MetatagConstruct> MetatagList
        {
            get { if (_MetatagList == null) _MetatagList = new ObservableCollection<MetatagConstruct>(); return _MetatagList; }
            set { if (value != _MetatagList) _MetatagList = value; }
        }

        /// <summary>
        /// Checked read of the remote target, which is stored under DEST, so the exception names
        /// DEST.
        /// </summary>
        public string RRemoteFiles
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RemoteFiles)) throw new MissingRequiredParameterException(PDestination);
                return RemoteFiles;
            }
        }
        /// <summary>
        /// Checked read of the local files, which are stored under SOURCE.
        /// </summary>
        public string RLocalFiles
        {
            get
            {
                if (string.IsNullOrWhiteSpace(LocalFiles)) throw new MissingRequiredParameterException(PSource);
                return LocalFiles;
            }
        }
        public string RSource
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Source)) throw new MissingRequiredParameterException(PSource);
                return Source;
            }
        }
        public string RURL
        {
            get
            {
                if (string.IsNullOrWhiteSpace(URL)) throw new MissingRequiredParameterException(PUrl);
                return URL;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            UploadType = p.GetEnum<UploadType>(PUploadType, UploadType.Multiple, false);
            LocalFiles = p.GetString(PSource);
            RemoteFiles = p.GetString(PDestination);
            ResultDataset = p.GetString(PResultDataset);
            URL = p.GetString(PUrl);
            // A non-blank URL forces Single whatever UPLOADTYPE said, as in the download binder.
            if (!string.IsNullOrWhiteSpace(URL)) UploadType = UploadType.Single;
            Source = p.GetString(PSource);
            IsOverwrite = p.GetBoolean(POverwrite);
            IncludeSubFolders = p.GetBoolean(PIncludeSubFolders);
            // KEEPFOLDERSTRUCT is read only when subfolders are on; otherwise
            // PreserveFolderStructure keeps its previous value.
            if (IncludeSubFolders)
            {
                PreserveFolderStructure = p.GetBoolean(PPreserveFolderStructure);
            }
            OverwriteIfExist = p.GetBoolean(POverwrite);
            MatchCase = p.GetBoolean(PMatchCase);
            ExcludeMask = p.GetString(PExcludeMask);
            if (!string.IsNullOrEmpty(ExcludeMask)) ExcludeRegularExpression = p.GetBoolean(PExcludeRegularExpression);
            // The presence of the key switches the filter on. Load never sets these flags back to
            // false, and it copies the expressions whether or not the keys exist.
            if (p.Has(PIfNewerThan)) HasIfNewerThan = true;
            IfNewerThan.DateTimeExpression = p.GetString(PIfNewerThan);
            if (p.Has(PIfOlderThan)) HasIfOlderThan = true;
            IfOlderThan.DateTimeExpression = p.GetString(PIfOlderThan);
            // ARCHIVETURNOFF and ATTRFILTER are read in any mode, though Save writes them only in
            // Multiple mode.
            ResetArchiveFlag = p.GetBoolean(PResetArchiveFlag);
            AttributesBinder.AttributeFilter = p.GetString(PAttributeFilter);
            // Clearing first stops a repeated Load from appending duplicates. A tag is kept only
            // with a non-blank Name and a non-empty Value. So a Value of only spaces is loaded
            // here, but Save, which checks Value with IsNullOrWhiteSpace, does not write it.
            MetatagList.Clear();
            foreach (var x in p.GetObjects<MetatagConstruct>())
            {
                if (!string.IsNullOrWhiteSpace(x.Name) && !string.IsNullOrEmpty(x.Value))
                {
                    MetatagList.Add(x);
                }
            }
        }

        /// <summary>
        /// Writes the mode, then only that mode's keys. In Multiple mode, MATCHCASE, OVERWRITE and
        /// ARCHIVETURNOFF are written every time, and the other options only when set.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PUploadType, UploadType);
            if (UploadType == UploadType.Multiple)
            {
                p.Set(PSource, LocalFiles);
                p.Set(PDestination, RemoteFiles);
                if (!string.IsNullOrEmpty(ResultDataset))
                {
                    p.Set(PResultDataset, ResultDataset);
                }
                if (IncludeSubFolders)
                {
                    p.Set(PIncludeSubFolders, IncludeSubFolders);
                    p.Set(PPreserveFolderStructure, PreserveFolderStructure);
                }
                p.Set(POverwrite, OverwriteIfExist);
                p.Set(PMatchCase, MatchCase);
                if (!string.IsNullOrEmpty(ExcludeMask))
                {
                    p.Set(PExcludeMask, ExcludeMask);
                    p.Set(PExcludeRegularExpression, ExcludeRegularExpression);
                }
                if (HasIfNewerThan)
                {
                    p.Set(PIfNewerThan, IfNewerThan.DateTimeExpression);
                }
                if (HasIfOlderThan)
                {
                    p.Set(PIfOlderThan, IfOlderThan.DateTimeExpression);
                }
                p.Set(PResetArchiveFlag, ResetArchiveFlag);
                // ATTRFILTER is omitted when blank.
                if (!string.IsNullOrWhiteSpace(AttributesBinder.AttributeFilter)) p.Set(PAttributeFilter, AttributesBinder.AttributeFilter);
                // Existing metatag objects are removed before adding, so tags deleted from
                // MetatagList do not survive in p. The Any check skips AddObjects when no tag
                // qualifies. This happens only in Multiple mode, so a Single-mode Save leaves any
                // tag objects already in p untouched.
                p.RemoveObjects(typeof(MetatagConstruct));
                if (MetatagList.Any(x => !string.IsNullOrWhiteSpace(x.Name) && !string.IsNullOrWhiteSpace(x.Value)))
                {
                    p.AddObjects(MetatagList.Where(x => !string.IsNullOrWhiteSpace(x.Name) && !string.IsNullOrWhiteSpace(x.Value)));
                }
            }
            else
            {
                // Single mode writes Source to SOURCE rather than LocalFiles, plus URL, and
                // IsOverwrite under OVERWRITE.
                p.Set(PSource, Source);
                p.Set(PUrl, URL);
                p.Set(POverwrite, IsOverwrite, false);
            }
        }
    }
}
