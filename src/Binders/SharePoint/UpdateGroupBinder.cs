using AutoMate.Core.Interfaces;
using System;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds a group ID and an optional new title and description.
    /// </summary>
    public class UpdateGroupBinder : SessionControlBinder
    {
        private string _ID;
        private string _Title;
        private string _Description;

        public const string PId = "ID";
        public const string PTitle = "TITLE";
        public const string PDesc = "DESC";

        /// <summary>
        /// ID property
        /// </summary>
        public string ID { get { return _ID; } set { _ID = value; RaisePropertyChanged(nameof(ID)); } }

        /// <summary>
        /// Title property
        /// </summary>
        public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(nameof(Title)); } }

        /// <summary>
        /// Description property
        /// </summary>
        public string Description { get { return _Description; } set { _Description = value; RaisePropertyChanged(nameof(Description)); } }

        /// <summary>
        /// Required return type for ID
        /// </summary>
        public string RID
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ID))
                    throw new MissingRequiredParameterException(PId);
                return ID;
            }
        }

        /// <summary>
        /// Load method that extends the session and gets the ID for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            ID = p.GetString(PId);
            Title = p.GetString(PTitle);
            Description = p.GetString(PDesc);
        }

        /// <summary>
        /// Save method that saves the ID for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PId, ID);

            // Empty title or description values are not written, so nothing is stored for them.
            if (!string.IsNullOrEmpty(Title))
                p.Set(PTitle, Title);

            if (!string.IsNullOrEmpty(Description))
                p.Set(PDesc, Description);
        }
    }
}
