/*
 * Holds the title, id and attachment settings for an add-attachment step and copies them to and
 * from an AmlParam under the TITLE, ID and ATTACHMENT keys. Each setter raises a property change
 * notification so bound views refresh. The R-prefixed getters return the same values but throw
 * MissingRequiredParameterException, naming the key, when the value is null, so code that needs a
 * value reads those. Load and Save each run the base class first and then handle the three values.
 */
namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class AddAttachmentBinder : SessionControlBinder
    {
        private string _Title;
        private string _Id;
        private string _Attachment;

        public const string PTitle = "TITLE";
        public const string PId = "ID";
        public const string PAttachment = "ATTACHMENT";

        public AddAttachmentBinder()
        {
        }

        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                RaisePropertyChanged("Id");
            }
        }

        public string Attachment
        {
            get { return _Attachment; }
            set
            {
                _Attachment = value;
                RaisePropertyChanged("Attachment");
            }
        }

        public string RTitle
        {
            get
            {
                // Only null fails; an empty string passes through as a valid title.
                if (Title == null) throw new MissingRequiredParameterException(PTitle);
                return Title;
            }
        }

        public string RId
        {
            get
            {
                if (Id == null) throw new MissingRequiredParameterException(PId);
                return Id;
            }
        }

        public string RAttachment
        {
            get
            {
                if (Attachment == null) throw new MissingRequiredParameterException(PAttachment);
                return Attachment;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // Values go through the property setters, so every Load raises a change notification
            // for all three properties even when a key is absent.
            Title = p.GetString(PTitle);
            Id = p.GetString(PId);
            Attachment = p.GetString(PAttachment);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PTitle, Title);
            p.Set(PId, Id);
            p.Set(PAttachment, Attachment);
        }
    }
}
