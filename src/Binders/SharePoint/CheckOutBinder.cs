/*
 * Holds the single URL of a document to check out, read from and written to an AmlParam. RURL
 * throws MissingRequiredParameterException when the URL is null or whitespace.
 */
using AutoMate.Plugins;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class CheckOutBinder : SessionControlBinder
    {

        string _URL;

        public const string PUrl = "URL";

        public CheckOutBinder() { }
        public string URL
        {
            get { return _URL; }
            // PUrl equals the property name, so the change notification names URL.
            set { _URL = value; RaisePropertyChanged(PUrl); }
        }

        public string RURL
        {
            get
            {
                if (string.IsNullOrWhiteSpace(URL))
                    throw new MissingRequiredParameterException(PUrl);
                return URL;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            URL = p.GetString(PUrl);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PUrl, URL);
        }
    }
}
