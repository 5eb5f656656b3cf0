/*
 * Holds the settings for creating a site and maps them to and from AmlParam keys, running the base
 * binder first in both Load and Save. Load fills in defaults for the template type and language,
 * and Save leaves those values out while they still equal the defaults. Language is stored as a
 * numeric enum value, as text containing '%', or not at all for English. Save turns a list
 * selection held in Language_Index back into the numeric value.
 */
using System;
using System.Linq;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class CreateSiteBinder : SessionControlBinder
    {
        #region Fields
        private string _Title;
        private string _Description;
        private string _TemplateType;
        private string _URL;
        private string _Language;
        /// <summary>
        /// Save reads this as an index into the Languages names sorted alphabetically; null or -1
        /// means no selection.
        /// </summary>
        private int? _Language_Index;
        private bool _UsePermission;

        private string _Dataset;		
        #endregion

        #region Constructor
        public CreateSiteBinder()
        {
		}
		#endregion

        #region Properties

        public string Title
        {
            get { return _Title; }
            set { _Title = value; base.RaisePropertyChanged("Title"); }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; base.RaisePropertyChanged("Description"); }
        }

        public string TemplateType
        {
            get { return _TemplateType; }
            set { _TemplateType = value; base.RaisePropertyChanged("TemplateType"); }
        }

        public string URL
        {
            get { return _URL; }
            // Notifies under PUrl, whose value is the same as the property name URL.
            set { _URL = value; base.RaisePropertyChanged(PUrl); }
        }

        public string Language
        {
            get { return _Language; }
            set { _Language = value; base.RaisePropertyChanged("Language"); }
        }

        public int? Language_Index
        {
            get
            {
                return _Language_Index;
            }
            set
            {
                _Language_Index = value;
                base.RaisePropertyChanged("Language_Index");
            }
        }

        public bool UsePermission
        {
            get { return _UsePermission; }
            set { _UsePermission = value; base.RaisePropertyChanged("UsePermission"); }
        }

        public string Dataset
        {
            get { return _Dataset; }
            set { _Dataset = value; base.RaisePropertyChanged("Dataset"); }
        }
        #endregion

        #region Constants

        public const string PTitle = "TITLE";
        public const string PUrl = "URL";
        public const string PTemplateType = "TEMPLATETYPE";
        public const string PDesc = "DESC";
        public const string PLanguage = "LANGUAGE";
        public const string PUseSitePermission = "USESITEPERMISSION";
        public const string PPermissions = "PERMISSIONS";
        public const string POrder = "ORDER";
        public const string Default_SiteTemplateType = "Blank Site : STS#1";
        public const string Default_Language = "English";
        public const string PDataset = "RESULTDATASET";

        /// <summary>
        /// Checked reads: RTitle, RTemplateType and RURL throw MissingRequiredParameterException,
        /// naming their key, when the value is null, empty or whitespace.
        /// </summary>
        public string RTitle
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Title))
                    throw new MissingRequiredParameterException(PTitle);
                return Title;
            }
        }

        public string RTemplateType
        {
            get
            {
                if (String.IsNullOrWhiteSpace(TemplateType))
                    throw new MissingRequiredParameterException(PTemplateType);
                return TemplateType;
            }
        }

        public string RURL
        {
            get
            {
                if (String.IsNullOrWhiteSpace(URL))
                    throw new MissingRequiredParameterException(PUrl);
                return URL;
            }
        }

        #endregion

        #region Methods

        public override void Load(AmlParam p, IContext context)
		{
            base.Load(p, context);

            Title = p.GetString(PTitle);
            URL = p.GetString(PUrl);
            Description = p.GetString(PDesc);
            // An absent TEMPLATETYPE means the blank-site default, which Save then leaves out.
            TemplateType = p.GetString(PTemplateType, Default_SiteTemplateType);
            if (p.Has(PLanguage))
            {
                // A value containing '%' is kept as written, without conversion.
                if (p.GetString(PLanguage).Contains('%'))
                    Language = p.GetString(PLanguage);
                else
                {
                    try
                    {
                        // A numeric value is cast to Languages and shown by its label. A value
                        // that Convert.ToInt32 rejects, such as abc, throws and reaches the catch,
                        // which gives English.
                        Language = ((Languages)Convert.ToInt32(p.GetString(PLanguage))).GetLabel();

                        // When the number has no label, the raw number is kept, so it reaches
                        // Save's int.TryParse path and is written back unchanged.
                        if (string.IsNullOrEmpty(Language))
                        {
                            int n;
                            if (int.TryParse(p.GetString(PLanguage), out n))
                                Language = p.GetString(PLanguage);
                        }
                    }
                    catch
                    {
                        Language = Default_Language;
                    }
                }
            }
            else
            {
                // No LANGUAGE key means English, which Save in turn leaves unwritten.
                Language = Default_Language;
            }
            UsePermission = p.GetBoolean(PUseSitePermission);
            Dataset = p.GetString(PDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            p.Set(PTitle, Title);
            p.Set(PUrl, URL);
            if (!string.IsNullOrEmpty(Description)) p.Set(PDesc, Description);
            // Equals is called on TemplateType and Language, so both must be non-null here. The
            // comparisons ignore case.
            if (!TemplateType.Equals(Default_SiteTemplateType, StringComparison.InvariantCultureIgnoreCase))
                p.Set(PTemplateType, TemplateType);
            if (!Language.Equals(Default_Language, StringComparison.InvariantCultureIgnoreCase))
            {
                // Any exception during conversion, such as an index beyond the names array, is
                // swallowed, and LANGUAGE is then not written.
                try
                {
                    int n;
                    // A numeric string is written exactly as it is.
                    if (int.TryParse(Language, out n))
                    {
                        p.Set(PLanguage, Language);
                    }
                    else if (!Language.Contains('%'))
                    {
                        // Text without '%' is a label, so the value comes from Language_Index: the
                        // enum names are sorted, the name at that index is parsed, and its integer
                        // is written. Example: if the sorted names were X and Y, index 1 would
                        // write Y's numeric value. Null or -1 writes nothing, so Load falls back
                        // to English.
                        if (Language_Index != null
                            && Language_Index != -1)
                        {
                            var values = Enum.GetValues(typeof(Languages));
                            var names = values.OfType<object>().Select(o => o.ToString()).ToArray();

                            Array.Sort(names);
                            int i = (int)Enum.Parse
                                (typeof(Languages), names[(int)Language_Index]);

                            p.Set(PLanguage, i.ToString());
                        }
                    }
                    else
                    {
                        p.Set(PLanguage, Language);
                    }

                }
                catch
                {
                }
            }
            p.Set(PUseSitePermission, UsePermission, false);
            if(!string.IsNullOrEmpty(Dataset)) p.Set(PDataset,Dataset);
        }

        #endregion

    }
}
