/*
 * Holds a title, an id and an attachment value for deleting an attachment, and copies them between
 * the AmlParam keys TITLE, ID and ATTACHMENT and bindable properties. Load and Save each run the
 * base binder first and then handle the three keys. RTitle, RId and RAttachment are the checked
 * reads: they throw MissingRequiredParameterException, naming the key, when a value is null, empty
 * or whitespace.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class DeleteAttachmentBinder: SessionControlBinder
    {
        #region Fields
        private string _Title;
        private string _Id;
        private string _Attachment;
        #endregion

        #region Constructor
        public DeleteAttachmentBinder()
        {
        }
		#endregion

        #region Properties
        public string Title
        {
            get { return _Title; }
            set { _Title = value; base.RaisePropertyChanged("Title"); }
        }
        public string Id
        {
            get { return _Id; }
            set { _Id = value; base.RaisePropertyChanged("Id"); }
        }
        public string Attachment
        {
            get { return _Attachment; }
            set { _Attachment = value; base.RaisePropertyChanged("Attachment"); }
        }
        #endregion

        #region Constants

        public const string PTitle = "TITLE";
        public const string PId = "ID";
        public const string PAttachment = "ATTACHMENT";

        public string RTitle
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Title))
                    throw new MissingRequiredParameterException(PTitle);
                return Title;
            }
        }

        public string RId
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Id))
                    throw new MissingRequiredParameterException(PId);
                return Id;
            }
        }
        public string RAttachment
        {
            get
            {
                if (String.IsNullOrWhiteSpace(Attachment))
                    throw new MissingRequiredParameterException(PAttachment);
                return Attachment;
            }
        }
        #endregion

        #region Methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);

            // No fallback value is passed to GetString, so a missing value is caught only when the
            // matching R getter is read.
            Title = p.GetString(PTitle);
            Id = p.GetString(PId);
            Attachment = p.GetString(PAttachment);
        }

        public override void Save(AmlParam p, IContext context)
        {         
            base.Save(p, context);

            // All three keys are written every time, even when their values are null or empty, so
            // no key is left out.
            p.Set(PTitle, Title);
            p.Set(PId, Id);
            p.Set(PAttachment, Attachment);            
        }
        #endregion
    }
}
