/*
 * Holds a list name and a view name, raising a change notification on every assignment, and copies
 * both to and from an AmlParam under the keys LIST and VIEW after the base class has handled its
 * own part. The plain properties may be blank. The R-prefixed getters are the checked reads: they
 * throw MissingRequiredParameterException with the key name when the value is null, empty or
 * whitespace.
 */
using AutoMate.Core.Attributes;
using AutoMate.Core.Exceptions;
using AutoMate.Core.Interfaces;
using AutoMate.Core.Models;
using AutoMate.Plugins.SharePoint.Constructs;
using System.Collections.Generic;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class DeleteViewBinder : SessionControlBinder
    {
        private string _List;
        private string _View;

        public const string PList = "LIST";
        public const string PView = "VIEW";
        public string List
        {
            get { return _List; }
            set { _List = value; RaisePropertyChanged("List"); }
        }
        public string View
        {
            get { return _View; }
            set { _View = value; RaisePropertyChanged("View"); }
        }

        public string RList
        {
            get
            {
                if (string.IsNullOrWhiteSpace(List)) throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        public string RView
        {
            get
            {
                if (string.IsNullOrWhiteSpace(View)) throw new MissingRequiredParameterException(PView);
                return View;
            }
        }

        /// <summary>
        /// No check happens here, so a blank list or view only fails later, when RList or RView is
        /// read.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            List = p.GetString(PList);
            View = p.GetString(PView);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PList, List);
            p.Set(PView, View);
        }


    }
}
