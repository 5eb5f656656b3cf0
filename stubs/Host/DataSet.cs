// Host stand-in: the host's datasets, the tables that steps fill and later steps read by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AutoMate.Plugins.Types
{
    public class DataSet
    {
        public DataSet(string[] columns)
        {
            Columns = columns.ToList();
        }

        public IList<string> Columns { get; }

        public List<DataRow> Rows { get; } = new List<DataRow>();

        public DataRow CreateRow(object[] values)
        {
            if (values.Length != Columns.Count)
                throw new ArgumentException(string.Format("A row of {0} values does not fit {1} columns.", values.Length, Columns.Count));
            return new DataRow(this, values);
        }

        /// <summary>A dataset with a column for each public property of <typeparamref name="T"/> and a row for each item.</summary>
        public static DataSet FromObjects<T>(IEnumerable<T> items)
        {
            var properties = typeof(T).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToArray();
            var dataSet = new DataSet(properties.Select(p => p.Name).ToArray());
            foreach (var item in items)
                dataSet.Rows.Add(dataSet.CreateRow(properties.Select(p => p.GetValue(item)).ToArray()));
            return dataSet;
        }
    }

    public class DataRow
    {
        private readonly DataSet _dataSet;

        internal DataRow(DataSet dataSet, object[] values)
        {
            _dataSet = dataSet;
            Values = values;
        }

        public object[] Values { get; }

        public object this[int index] => Values[index];

        public object this[string column]
        {
            get
            {
                int index = _dataSet.Columns.IndexOf(column);
                if (index < 0) throw new KeyNotFoundException(string.Format("The dataset has no column '{0}'.", column));
                return Values[index];
            }
        }
    }

    public static class ColumnNames
    {
        /// <summary>Makes repeated column names unique in place: a second "Title" becomes "Title1", and so on.</summary>
        public static void Uniquify(this string[] names)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                for (int n = 1; !seen.Add(name); n++) name = names[i] + n;
                names[i] = name;
            }
        }
    }
}
