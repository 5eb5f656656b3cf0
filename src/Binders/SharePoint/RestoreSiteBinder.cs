/*
 * Holds two URLs, a backup file path, an overwrite flag and an optional content database name, and
 * maps them to and from an AmlParam. DatabaseOption is not stored as a key of its own. Load
 * derives it from whether CONTENTDATABASE has a value, and Save writes the database name only when
 * the option is Specific. The R-prefixed getters throw MissingRequiredParameterException naming
 * the key when a required value is blank. ContentDatabase has no checked getter because it is
 * optional.
 */
using AutoMate.Core.Attributes;
using AutoMate.Core.Exceptions;
using AutoMate.Core.Interfaces;
using AutoMate.Core.Models;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class RestoreSiteBinder : GenericBinder
    {
        private string _SiteURL;
        public const string PBackupFile = "BACKUPFILE";
        public const string POverwrite = "OVERWRITE";
        public const string PSiteURL = "SITEURL";
        public const string PRestoreURL = "RESTOREURL";
        public const string PContentDatabase = "CONTENTDATABASE";
        private string _RestoreURL;
        private string _BackupFile;
        private bool _Overwrite;
        /// <summary>
        /// Default or Specific; it decides in Save whether ContentDatabase is written.
        /// </summary>
        private DatabaseOptions _DatabaseOption;
        private string _ContentDatabase;

        public string SiteURL
        {
            get { return _SiteURL; }
            set { _SiteURL = value; RaisePropertyChanged("SiteURL"); }
        }
        public string RestoreURL
        {
            get { return _RestoreURL; }
            set { _RestoreURL = value; RaisePropertyChanged("RestoreURL"); }
        }
        public string BackupFile
        {
            get { return _BackupFile; }
            set { _BackupFile = value; RaisePropertyChanged("BackupFile"); }
        }
        public bool Overwrite
        {
            get { return _Overwrite; }
            set { _Overwrite = value; RaisePropertyChanged("Overwrite"); }
        }
        public DatabaseOptions DatabaseOption
        {
            get { return _DatabaseOption; }
            set { _DatabaseOption = value; RaisePropertyChanged("DatabaseOption"); }
        }
        public string ContentDatabase
        {
            get { return _ContentDatabase; }
            set { _ContentDatabase = value; RaisePropertyChanged("ContentDatabase"); }
        }

        public string RSiteURL
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SiteURL)) throw new MissingRequiredParameterException(PSiteURL);
                return SiteURL;
            }
        }
        public string RRestoreURL
        {
            get
            {
                if (string.IsNullOrWhiteSpace(RestoreURL)) throw new MissingRequiredParameterException(PRestoreURL);
                return RestoreURL;
            }
        }
        public string RBackupFile
        {
            get
            {
                if (string.IsNullOrWhiteSpace(BackupFile)) throw new MissingRequiredParameterException(PBackupFile);
                return BackupFile;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            SiteURL = p.GetString(PSiteURL);
            RestoreURL = p.GetString(PRestoreURL);
            ContentDatabase = p.GetString(PContentDatabase);
            BackupFile = p.GetString(PBackupFile);
            Overwrite = p.GetBoolean(POverwrite, true);
            // Reset to Default on every Load, then switched to Specific when a database name was
            // stored. For example, CONTENTDATABASE set to ContentDB1 loads as Specific, and an
            // absent or blank key loads as Default.
            DatabaseOption = DatabaseOptions.Default;
            if (!string.IsNullOrWhiteSpace(ContentDatabase)) DatabaseOption = DatabaseOptions.Specific;
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSiteURL, SiteURL);
            p.Set(PRestoreURL, RestoreURL);
            p.Set(PBackupFile, BackupFile);
            p.Set(POverwrite, Overwrite, true);
            // With Default selected the name is left out even if ContentDatabase still holds text,
            // so the next Load finds no CONTENTDATABASE and derives Default again.
            if (DatabaseOption == DatabaseOptions.Specific) p.Set(PContentDatabase, ContentDatabase);
        }
    }
}
