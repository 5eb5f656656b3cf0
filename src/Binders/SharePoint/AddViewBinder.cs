/*
 * Holds the settings of a step that adds a view to a list: the list, the view name, its columns,
 * an optional query, a default-view flag and a row limit. Load reads each key from an AmlParam and
 * uses "50" as the fallback row limit. Save writes the values back but leaves out a blank query
 * and a row limit equal to that fallback. The R-prefixed accessors reject null or whitespace for
 * list, view and columns, and RRowLimit turns the stored row-limit text into an int.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AutoMate.Plugins;

namespace AutoMate.Plugins.SharePoint.Binders.SharePoint
{
    public class AddViewBinder : SessionControlBinder
    {
        string _List;
        string _View;
        string _Columns;
        string _Query;
        bool _IsDefault;
        /// <summary>
        /// Kept as text so it round-trips unchanged; it is converted only when RRowLimit is read.
        /// </summary>
        string _RowLimit;
        
        /// <summary>
        /// DRowLimit is not a key but the fallback row limit that Load and Save share.
        /// </summary>
        public const string PQuery = "QUERY",
            PIsDefault = "ISDEFAULT",
            PRowLimit = "ROWLIMIT",
            PList = "LIST",
            PView = "VIEW",
            PColumns = "COLUMNS",
            DRowLimit = "50";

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

        public bool IsDefault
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
                if (string.IsNullOrWhiteSpace(List))
                    throw new MissingRequiredParameterException(PList);
                return List;
            }
        }

        public string RView
        {
            get
            {
                if (string.IsNullOrWhiteSpace(View))
                    throw new MissingRequiredParameterException(PView);
                return View;
            }
        }

        public string RColumns
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Columns))
                    throw new MissingRequiredParameterException(PColumns);
                return Columns;
            }
        }

        public int RRowLimit
        {
            get
            {
                // Conversion is handed to GenericBinder.GetInt, which gets the key name along with
                // the raw text.
                return GenericBinder.GetInt(PRowLimit, RowLimit);
            }
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            List = p.GetString(PList);
            View = p.GetString(PView);
            Columns = p.GetString(PColumns);
            Query = p.GetString(PQuery);
            IsDefault = p.GetBoolean(PIsDefault);
            // When ROWLIMIT is absent the property becomes "50".
            RowLimit = p.GetString(PRowLimit, DRowLimit);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PList, List);
            p.Set(PView, View);
            p.Set(PColumns, Columns);
            if(!string.IsNullOrWhiteSpace(Query))
                p.Set(PQuery, Query);
            // Example: a RowLimit of "50" is not written and reloads as "50" through the fallback,
            // while "100" is written. A blank value is also left out and so reloads as "50".
            if (!string.IsNullOrWhiteSpace(RowLimit) && !string.Equals(RowLimit, DRowLimit, StringComparison.InvariantCultureIgnoreCase))
            {
                p.Set(PRowLimit, RowLimit);
            }
            // IsDefault is always written, whether true or false.
            p.Set(PIsDefault, IsDefault);
        }
    }
}
