/*
 * Holds a list name, a view name and optional view settings (a new name, columns, a query, a row
 * limit and a three-way default flag), and maps them to and from an AmlParam. Load reads every
 * key. Save always writes LIST and VIEW but writes the optional values only when they are set, so
 * cleared values vanish from the parameters. The row limit is kept as text and only turned into a
 * number by RRowLimit.
 */
using AutoMate.Core.Attributes;
using AutoMate.Core.Exceptions;
using AutoMate.Core.Interfaces;
using AutoMate.Core.Models;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using System.Collections.Generic;
using System.Text;
using AutoMate.Core.Utilities;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class UpdateViewBinder : SessionControlBinder
    {
        private string _List;
        private string _View;
        private string _NewView;
        private string _Columns;
        private string _Query;
        /// <summary>
        /// DoesNotMatter means no ISDEFAULT value is written; Load passes it to GetEnum as the
        /// default.
        /// </summary>
        private BoolFilter _IsDefault;
        private string _RowLimit;
        public const string PQuery = "QUERY";
        public const string PIsDefault = "ISDEFAULT";
        public const string PRowLimit = "ROWLIMIT";

        public const string PList = "LIST";

        public const string PView = "VIEW";

        public const string PNewView = "NEWVIEW";

        public const string PColumns = "COLUMNS";

        public const string DRowLimit = "50";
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
        public string NewView
        {
            get { return _NewView; }
            set { _NewView = value; RaisePropertyChanged("NewView"); }
        }
        public string Columns
        {
            get { return _Columns; }
            set { _Columns = value; RaisePropertyChanged("Columns"); }
        }
        public string Query
        {
            get { return _Query; }
            set { _Query = value; RaisePropertyChanged("Query"); }
        }
        public BoolFilter IsDefault
        {
            get { return _IsDefault; }
            set { _IsDefault = value; RaisePropertyChanged("IsDefault"); }
        }
        public string RowLimit
        {
            get { return _RowLimit; }
            set { _RowLimit = value; RaisePropertyChanged("RowLimit"); }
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
        /// Save treats a blank Columns as absent and omits COLUMNS, but reading this getter with a
        /// blank Columns throws.
        /// </summary>
        public string RColumns
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Columns)) throw new MissingRequiredParameterException(PColumns);
                return Columns;
            }
        }
        /// <summary>
        /// Never throws: null, blank, non-numeric or out-of-int-range text yields 0. So "25" gives
        /// 25, while "abc" or "5000000000" gives 0. Negative text such as "-3" parses and is
        /// returned as is.
        /// </summary>
        public int RRowLimit 
        {
          get { int c; if (!int.TryParse(RowLimit, out c)) return 0; else return c; }
        }
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            List = p.GetString(PList);
            View = p.GetString(PView);
            NewView = p.GetString(PNewView);
            Columns = p.GetString(PColumns);
            Query = p.GetString(PQuery);
            IsDefault = p.GetEnum<BoolFilter>(PIsDefault, BoolFilter.DoesNotMatter, false);
            RowLimit = p.GetString(PRowLimit);
        }
         
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // LIST and VIEW are written even when blank; the remaining keys are written only when
            // non-blank.
            p.Set(PList, List);
            p.Set(PView, View);
            if (!string.IsNullOrWhiteSpace(NewView)) p.Set(PNewView, NewView);
            if (!string.IsNullOrWhiteSpace(Columns)) p.Set(PColumns, Columns);
            if (!string.IsNullOrWhiteSpace(Query)) p.Set(PQuery, Query);
            if (!string.IsNullOrWhiteSpace(RowLimit)) {
                p.Set(PRowLimit, RowLimit);
            }
            // Only a definite choice is written, which pairs with the DoesNotMatter default given
            // to GetEnum in Load.
            if (IsDefault!=BoolFilter.DoesNotMatter) p.Set(PIsDefault, IsDefault);
        }

        
    }
}
