/*
 * Holds a list name and a result dataset name, raising a change notification on each assignment,
 * and moves both to and from an AmlParam under LIST and RESULTDATASET after the base class handles
 * its own keys. Save writes both keys unconditionally, even when blank. The R-prefixed getters are
 * the checked reads. They throw MissingRequiredParameterException naming the key for a null, empty
 * or whitespace value, so the result dataset is required here.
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
    public class GetViewsBinder : SessionControlBinder
    {
        private string _List;
        public const string PList = "LIST";

        private string _ResultDataset;
        public const string PResultDataset = "RESULTDATASET";

        public string List
        {
            get { return _List; }
            set { _List = value; RaisePropertyChanged("List"); }
        }
        public string ResultDataset
        {
            get { return _ResultDataset; }
            set { _ResultDataset = value; RaisePropertyChanged("ResultDataset"); }
        }
        public string RList
        {
            get
            {
                if (string.IsNullOrWhiteSpace(List)) throw new MissingRequiredParameterException(PList);
                return List;
            }
        }
        public string RResultDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultDataset)) throw new MissingRequiredParameterException(PResultDataset);
                return ResultDataset;
            }
        }


        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            List = p.GetString(PList);
            ResultDataset = p.GetString(PResultDataset);

        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PList, List);
            p.Set(PResultDataset, ResultDataset);
        }
    }
}
