/*
 * Holds the settings of a two-mode file transfer and maps them to and from an AmlParam.
 * DownloadType picks the mode. Multiple uses the SOURCE/DEST pair plus an optional result dataset
 * and the subfolder, overwrite, exclusion and date filters. Single uses URL, DESTINATION and
 * OVERWRITE. Load fills every property whatever the mode, but Save writes only the keys of the
 * current mode, so switching mode and saving drops the other mode's keys. The two DateTimeBinder
 * children are created once in the constructor, and afterwards only their expressions change.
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
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class DownloadFilesBinder : SessionControlBinder
    {
        private DownloadType _DownloadType;
        private string _RemoteFiles;
        private string _LocalFiles;
        private string _ResultDataset;
        private string _URL;
        private string _Destination;
        private bool _IsOverwrite;
        private bool _IncludeSubFolders;
        private bool _PreserveFolderStructure;
        private bool _OverwriteIfExist;
        private string _ExcludeMask;
        private bool _ExcludeRegularExpression;
        private bool _HasIfNewerThan;
        private bool _HasIfOlderThan;

        private const string PDownloadType = "DOWNLOADTYPE";

        private const string PSource = "SOURCE";

        private const string PDestination = "DEST";

        private const string PResultDataset = "RESULTDATASET";

        public const string PUrl = "URL";

        public const string PSingleDestination = "DESTINATION";

        public const string POverwrite = "OVERWRITE";

        private const string PIncludeSubFolders = "SUBFOLDERS";

        private const string PPreserveFolderStructure = "KEEPFOLDERSTRUCT";

        /// <summary>
        /// Same key text as POverwrite: Load reads OVERWRITE into both IsOverwrite and
        /// OverwriteIfExist, and Save writes whichever flag belongs to the active mode.
        /// </summary>
        private const string POverwriteIfExist = "OVERWRITE";

        private const string PExcludeMask = "EXCLUDE";

        private const string PExcludeRegularExpression = "RE";

        private const string PIfNewerThan = "ISNEWERTHAN";

        private const string PIfOlderThan = "ISOLDERTHAN";
        /// <summary>
        /// Both date binders must exist before Load, which assigns their DateTimeExpression
        /// directly. Their setters are private, so these instances stay for the binder's lifetime.
        /// </summary>
        public DownloadFilesBinder()
        {
            IfNewerThan = new DateTimeBinder();
            IfOlderThan = new DateTimeBinder();
        }
        public DownloadType DownloadType
        {
            get { return _DownloadType; }
            set { _DownloadType = value; RaisePropertyChanged("DownloadType"); }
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
        public string URL
        {
            get { return _URL; }
            // PUrl holds the text URL, which is also this property's name, so listeners receive
            // the usual property name.
            set { _URL = value; RaisePropertyChanged(PUrl); }
        }
        public string Destination
        {
            get { return _Destination; }
            set { _Destination = value; RaisePropertyChanged("Destination"); }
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

        /// <summary>
        /// Checked read of the multi-file source; the exception names SOURCE, the key Load reads it
        /// from.
        /// </summary>
        public string RRemoteFiles
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RemoteFiles)) throw new MissingRequiredParameterException(PSource);
                return RemoteFiles;
            }
        }
        /// <summary>
        /// Checked read of the multi-file target, reporting the DEST key.
        /// </summary>
        public string RLocalFiles
        {
            get
            {
                if (string.IsNullOrWhiteSpace(LocalFiles)) throw new MissingRequiredParameterException(PDestination);
                return LocalFiles;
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
        public string RDestination
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Destination)) throw new MissingRequiredParameterException(PSingleDestination);
                return Destination;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            DownloadType = p.GetEnum<DownloadType>(PDownloadType, DownloadType.Multiple, false);
            RemoteFiles = p.GetString(PSource);
            LocalFiles = p.GetString(PDestination);
            ResultDataset = p.GetString(PResultDataset);
            URL = p.GetString(PUrl);
            // A non-blank URL forces Single whatever type was stored. For example, DOWNLOADTYPE
            // set to Multiple with URL filled in loads as Single, and the next Save then writes
            // only URL, DESTINATION and OVERWRITE.
            if (!string.IsNullOrWhiteSpace(URL)) DownloadType = DownloadType.Single;
            Destination = p.GetString(PSingleDestination);
            IsOverwrite = p.GetBoolean(POverwrite);
            IncludeSubFolders = p.GetBoolean(PIncludeSubFolders);
            // PreserveFolderStructure is read only with subfolders on; otherwise it keeps whatever
            // value the binder already held. This matches Save, which writes KEEPFOLDERSTRUCT only
            // together with SUBFOLDERS.
            if (IncludeSubFolders)
            {
                PreserveFolderStructure = p.GetBoolean(PPreserveFolderStructure);
            }
            // Reads the same OVERWRITE key as IsOverwrite above, so after Load the two flags are
            // equal.
            OverwriteIfExist = p.GetBoolean(POverwrite);
            ExcludeMask = p.GetString(PExcludeMask);
            // The RE flag is read only when EXCLUDE is non-empty, mirroring Save, which writes the
            // two keys together.
            if (!string.IsNullOrEmpty(ExcludeMask)) ExcludeRegularExpression = p.GetBoolean(PExcludeRegularExpression);
            // The presence of the key, not its content, turns the filter on, and Load only ever
            // sets HasIfNewerThan to true, never back to false. The expression is copied whether
            // or not the key is present.
            if (p.Has(PIfNewerThan)) HasIfNewerThan = true;
            IfNewerThan.DateTimeExpression = p.GetString(PIfNewerThan);
            if (p.Has(PIfOlderThan)) HasIfOlderThan = true;
            IfOlderThan.DateTimeExpression = p.GetString(PIfOlderThan);
        }

        /// <summary>
        /// Writes the mode first, then only the keys that mode uses. In Multiple mode, empty or
        /// switched-off options are not written at all.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PDownloadType, DownloadType);
            if (DownloadType == DownloadType.Multiple)
            {
                p.Set(PSource, RemoteFiles);
                p.Set(PDestination, LocalFiles);
                if (!string.IsNullOrEmpty(ResultDataset))
                {
                    p.Set(PResultDataset, ResultDataset);
                }
                if (IncludeSubFolders)
                {
                    p.Set(PIncludeSubFolders, IncludeSubFolders);
                    p.Set(PPreserveFolderStructure, PreserveFolderStructure);
                }
                // OverwriteIfExist is written under OVERWRITE on every Multiple save, even when
                // false.
                p.Set(POverwrite, OverwriteIfExist);
                if (!string.IsNullOrEmpty(ExcludeMask))
                {
                    p.Set(PExcludeMask, ExcludeMask);
                    p.Set(PExcludeRegularExpression, ExcludeRegularExpression);
                }
                // Date filters are written only when enabled, so a disabled filter's expression is
                // not kept in p.
                if (HasIfNewerThan)
                {
                    p.Set(PIfNewerThan, IfNewerThan.DateTimeExpression);
                }
                if (HasIfOlderThan)
                {
                    p.Set(PIfOlderThan, IfOlderThan.DateTimeExpression);
                }
            }
            else
            {
                // Single mode writes just the URL, the DESTINATION path and IsOverwrite under
                // OVERWRITE. The multi-file options stay in the properties but are not saved.
                p.Set(PUrl, URL);
                p.Set(PSingleDestination, Destination);
                p.Set(POverwrite, IsOverwrite, false);
            }
        }
    }
}
