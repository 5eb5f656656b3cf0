using AutoMate.Core.Interfaces;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    /// <summary>
    /// Holds settings for a site search: the query text, duplicate trimming, a row limit and the
    /// result dataset.
    /// </summary>
    public class SearchSitesBinder : SessionControlBinder
    {
        private string _Query;
        private bool _TrimDuplicates;
        private string _RowLimit;
        private string _ResultDataset;
        public const string PQuery = "QUERY";
        public const string PTrimDuplicates = "TRIM";
        public const string PRowLimit = "ROWLIMIT";
        public const string PResultDataset = "RESULTDATASET";
        /// <summary>
        /// Default row limit, stored as text to match the text RowLimit property.
        /// </summary>
        public const string DRowLimit = "50";

        /// <summary>
        /// Query property
        /// </summary>
        public string Query { get { return _Query; } set { _Query = value; RaisePropertyChanged(nameof(Query)); } }

        /// <summary>
        /// TrimDuplicates property
        /// </summary>
        public bool TrimDuplicates { get { return _TrimDuplicates; } set { _TrimDuplicates = value; RaisePropertyChanged(nameof(TrimDuplicates)); } }

        /// <summary>
        /// Row Limit property
        /// </summary>
        public string RowLimit
        {
            get { return _RowLimit; }
            set { _RowLimit = value; RaisePropertyChanged(nameof(RowLimit)); }
        }

        /// <summary>
        /// Result Dataset property
        /// </summary>
        public string ResultDataset { get { return _ResultDataset; } set { _ResultDataset = value; RaisePropertyChanged(nameof(ResultDataset)); } }

        /// <summary>
        /// Required return type for Query
        /// </summary>
        public string RQuery
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Query))
                    throw new MissingRequiredParameterException(PQuery);
                return Query;
            }
        }

        /// <summary>
        /// Required return type for Result Dataset
        /// </summary>
        public string RResultDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultDataset))
                    throw new MissingRequiredParameterException(PResultDataset);
                return ResultDataset;
            }
        }

        /// <summary>
        /// Required return type for Row Limit
        /// </summary>
        public int RRowLimit
        {
            // The row limit stays as text until it is read here, where GetInt converts it under
            // the ROWLIMIT key.
            get { return GetInt(PRowLimit, RowLimit); }
        }

        /// <summary>
        /// Load method that determines settings on the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            Query = p.GetString(PQuery);
            // Trimming duplicates defaults to true when the key is absent.
            TrimDuplicates = p.GetBoolean(PTrimDuplicates, true);
            // A missing row limit loads as "50".
            RowLimit = p.GetString(PRowLimit, DRowLimit);
            ResultDataset = p.GetString(PResultDataset);
        }

        /// <summary>
        /// Save method that returns the sites and the settings for the Action
        /// </summary>
        /// <param name="p">Incoming AmlParam</param>
        /// <param name="context">Incoming Context</param>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PQuery, Query);

            // The row limit is written only when it is non-blank and differs from the default.
            // Both blank and "50" reload as "50".
            if(!string.IsNullOrWhiteSpace(RowLimit) && !string.Equals(RowLimit, DRowLimit, System.StringComparison.InvariantCultureIgnoreCase))
            {
                p.Set(PRowLimit, RowLimit);
            }
            // The third argument appears to be the default, matching the true default used in
            // Load.
            p.Set(PTrimDuplicates, TrimDuplicates, true);
            p.Set(PResultDataset, ResultDataset);
        }
    }
}
