/*
 * Holds the settings of a check-in step: the source, the target URL, an optional comment and the
 * check-in type, moved between an AmlParam and notifying properties. Load defaults the type to
 * MinorCheckIn, and Save leaves out the source and the comment when they are empty.
 */
using System.Text;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class CheckInBinder : SessionControlBinder
    {
        string _Source;
        string _URL;
        string _Comment;
        CheckInTypes _CheckinType;

        public const string PSource = "SOURCE",
            PUrl = "URL",
            PComment = "COMMENT",
            PCheckinType = "CHECKINTYPE";

        public CheckInBinder() { }

        public string Source  
        {
            get { return _Source; }
            set { _Source = value; RaisePropertyChanged("Source"); }
        }

        public string URL
        {
            get { return _URL; }
            // PUrl is "URL", the same as the property name, so the notification still names this
            // property.
            set { _URL = value; RaisePropertyChanged(PUrl); }
        }

        public string Comment
        {
            get { return _Comment; }
            set { _Comment = value; RaisePropertyChanged("Comment"); }
        }

        public CheckInTypes CheckinType
        {
            get { return _CheckinType; }
            set { _CheckinType = value; RaisePropertyChanged("CheckinType"); }
        }

        public string RSource
        {
            get
            {
                // Only null is rejected, so an empty source passes through.
                if (Source == null)
                    throw new MissingRequiredParameterException(PSource);
                return Source;
            }
        }

        public string RURL
        {
            get
            {
                if (URL == null)
                    throw new MissingRequiredParameterException(PUrl);
                return URL;
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            Source = p.GetString(PSource);
            URL = p.GetString(PUrl);
            Comment = p.GetString(PComment);
            CheckinType = p.GetEnum<CheckInTypes>(PCheckinType, CheckInTypes.MinorCheckIn);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Source is skipped when null or whitespace, but Comment below is skipped only when
            // null or empty, so a whitespace-only comment is kept.
            if (!string.IsNullOrWhiteSpace(Source)) p.Set(PSource, Source);
            p.Set(PUrl, URL);
            if (!string.IsNullOrEmpty(Comment))
                p.Set(PComment, Comment);
            // The type is always written, even when it equals the MinorCheckIn fallback.
            p.Set(PCheckinType, CheckinType);
        }
    }
}
