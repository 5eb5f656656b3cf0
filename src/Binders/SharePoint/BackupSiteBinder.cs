/*
 * Holds the settings of a site backup step: the site URL, the target backup file and whether to
 * overwrite an existing file. It derives from GenericBinder rather than SessionControlBinder and
 * names its site directly by URL. RSiteURL and RBackupFile throw MissingRequiredParameterException
 * when their value is null or whitespace.
 */
using System.Text;
using AutoMate.Plugins;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class BackupSiteBinder : GenericBinder
    {
        string _SiteURL;
        string _BackupFile;
        bool _Overwrite;

        public const string PBackupFile = "BACKUPFILE",
            POverwrite = "OVERWRITE",
            PSiteURL = "SITEURL";

        public string SiteURL
        {
            get { return _SiteURL; }
            set { _SiteURL = value; RaisePropertyChanged("SiteURL"); }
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

        public string RSiteURL
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SiteURL))
                    throw new MissingRequiredParameterException(PSiteURL);
                return SiteURL;
            }
        }

        public string RBackupFile
        {
            get
            {
                if (string.IsNullOrWhiteSpace(BackupFile))
                    throw new MissingRequiredParameterException(PBackupFile);
                return BackupFile;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            SiteURL = p.GetString(PSiteURL);
            BackupFile = p.GetString(PBackupFile);
            // Overwrite defaults to true when the key is absent.
            Overwrite = p.GetBoolean(POverwrite, true);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSiteURL, SiteURL);
            p.Set(PBackupFile, BackupFile);
            // The third argument, true, matches the default Load uses for OVERWRITE.
            p.Set(POverwrite, Overwrite, true);
        }
    }
}
