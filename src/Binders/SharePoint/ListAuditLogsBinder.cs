/*
 * Holds a site URL and a result dataset name, raising a change notification on each assignment,
 * and maps them to and from an AmlParam under SITEURL and RESULTDATASET. Unlike the list and view
 * binders it derives from GenericBinder, so only that base class's keys are handled before its
 * own. Save always writes both values. RSiteURL and RResultDataset throw
 * MissingRequiredParameterException naming the key when the value is blank.
 */
using AutoMate.Core.Attributes;
using AutoMate.Core.Exceptions;
using AutoMate.Core.Interfaces;
using AutoMate.Core.Models;
using AutoMate.Plugins.SharePoint.Constructs;
using System.Text;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class ListAuditLogsBinder : GenericBinder
    {
        private string _SiteURL;
        public const string PResultDataset = "RESULTDATASET";

        private string _ResultDataset;
        public const string PSiteURL = "SITEURL";

        public string SiteURL
        {
            get { return _SiteURL; }
            set { _SiteURL = value; RaisePropertyChanged("SiteURL"); }
        }
        public string ResultDataset
        {
            get { return _ResultDataset; }
            set { _ResultDataset = value; RaisePropertyChanged("ResultDataset"); }
        }

        public string RSiteURL
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SiteURL)) throw new MissingRequiredParameterException(PSiteURL);
                return SiteURL;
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

        /// <summary>
        /// Load does no validation; blank values surface only when the R getters are read.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            SiteURL = p.GetString(PSiteURL);
            ResultDataset = p.GetString(PResultDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PSiteURL, SiteURL);
            p.Set(PResultDataset, ResultDataset);
        }
    }
}
