// SharePoint stand-in, written for this project; it is not Microsoft's SharePoint. Reading the
// farm: CAML queries over a list's items and keyword search over the farm's content.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SharePointStandIn
{
    public static class Caml
    {
        /// <summary>
        /// The items a CAML view selects in a list: &lt;View Scope='RecursiveAll|Recursive|FilesOnly'&gt;
        /// (default: the folder's direct children) with &lt;Query&gt; (Where with Eq, Neq, Lt, Leq, Gt, Geq,
        /// Contains, BeginsWith, IsNull, IsNotNull joined by And/Or; OrderBy), &lt;RowLimit&gt; and
        /// &lt;ViewFields&gt;. Paging goes on after pagingInfo's p_ID; nextPagingInfo is set while items remain.
        /// </summary>
        public static List<Item> Query(List list, string viewXml, string folderUrl, string pagingInfo, out string nextPagingInfo, out string[] viewFields)
        {
            var view = string.IsNullOrWhiteSpace(viewXml) ? new XElement("View") : Node.Xml(viewXml);
            if (view.Name != "View") view = new XElement("View", view);
            var folder = string.IsNullOrEmpty(folderUrl) ? list.RootFolder : list.Web.GetFolder(folderUrl);
            var scope = (string)view.Attribute("Scope");
            var query = view.Element("Query");
            var where = query?.Element("Where")?.Elements().FirstOrDefault();
            var items = list.Items.Where(i => InScope(i, folder, scope) && (where == null || Test(i, where))).OrderBy(i => 0);
            foreach (var field in query?.Element("OrderBy")?.Elements("FieldRef") ?? Enumerable.Empty<XElement>())
            {
                var name = (string)field.Attribute("Name");
                items = Node.Same((string)field.Attribute("Ascending"), "FALSE")
                    ? items.ThenByDescending(i => i[name], Comparer<object>.Create(Order))
                    : items.ThenBy(i => i[name], Comparer<object>.Create(Order));
            }
            var result = items.ThenBy(i => i.Id).ToList();
            // Only p_ID is read from the paging string, so rows are found again by id alone;
            // SharePoint's paging string also carries the last row's values for the sort fields.
            var last = pagingInfo == null ? null : Regex.Match(pagingInfo, @"p_ID=(\d+)").Groups[1].Value;
            if (!string.IsNullOrEmpty(last))
            {
                var at = result.FindIndex(i => i.Id == int.Parse(last, CultureInfo.InvariantCulture));
                result = at >= 0 ? result.Skip(at + 1).ToList() : result.Where(i => i.Id > int.Parse(last, CultureInfo.InvariantCulture)).ToList();
            }
            int.TryParse(view.Element("RowLimit")?.Value, out var rowLimit);
            nextPagingInfo = null;
            if (rowLimit > 0 && result.Count > rowLimit)
            {
                result = result.Take(rowLimit).ToList();
                nextPagingInfo = "Paged=TRUE&p_ID=" + result.Last().Id;
            }
            viewFields = view.Element("ViewFields")?.Elements("FieldRef").Select(f => list.FieldOf((string)f.Attribute("Name")).InternalName).ToArray();
            return result;
        }

        static bool InScope(Item item, Folder folder, string scope)
        {
            var direct = item.ParentFolder == folder;
            var under = Under(item.ParentFolder, folder);
            switch (scope)
            {
                case "Recursive": return under && item.FileSystemObjectType == 0;
                case "RecursiveAll": return under;
                case "FilesOnly": return direct && item.FileSystemObjectType == 0;
                default: return direct;
            }
        }

        static bool Under(Folder folder, Folder root)
        {
            for (; folder != null; folder = folder.Parent)
                if (folder == root) return true;
            return false;
        }

        static bool Test(Item item, XElement test)
        {
            switch (test.Name.LocalName)
            {
                case "And": return test.Elements().All(t => Test(item, t));
                case "Or": return test.Elements().Any(t => Test(item, t));
            }
            var actual = item[(string)test.Element("FieldRef")?.Attribute("Name") ?? ""];
            var value = test.Element("Value");
            var compared = value == null ? null : Compare(actual, value);
            switch (test.Name.LocalName)
            {
                case "IsNull": return actual == null || Text(actual) == "";
                case "IsNotNull": return !(actual == null || Text(actual) == "");
                case "Eq": return compared == 0;
                case "Neq": return compared != 0;
                case "Lt": return compared < 0;
                case "Leq": return compared <= 0;
                case "Gt": return compared > 0;
                case "Geq": return compared >= 0;
                case "Contains": return actual != null && Text(actual).IndexOf(value?.Value ?? "", StringComparison.OrdinalIgnoreCase) >= 0;
                case "BeginsWith": return actual != null && Text(actual).StartsWith(value?.Value ?? "", StringComparison.OrdinalIgnoreCase);
                // Elements that SharePoint's CAML accepts in a Where, such as In, Includes,
                // Membership and DateRangesOverlap, end in this exception in this stub.
                default: throw new FarmException($"The CAML element <{test.Name}> is not supported.");
            }
        }

        /// <summary>Compares a field's value with a CAML &lt;Value Type='…'&gt;; null when the field is empty.</summary>
        static int? Compare(object actual, XElement value)
        {
            if (actual == null || Text(actual) == "") return null;
            try
            {
                switch ((string)value.Attribute("Type"))
                {
                    case "Number":
                    case "Integer":
                    case "Int":
                    case "Counter":
                    case "Currency":
                        return Convert.ToDouble(actual, CultureInfo.InvariantCulture).CompareTo(double.Parse(value.Value, CultureInfo.InvariantCulture));
                    case "DateTime":
                        // An OffsetDays attribute on Today is ignored in this stub, and today is
                        // taken as the UTC date; SharePoint applies the offset.
                        var wanted = value.Element("Today") != null ? DateTime.UtcNow.Date : Date(value.Value);
                        return Node.Same((string)value.Attribute("IncludeTimeValue"), "TRUE") ? Date(actual).CompareTo(wanted) : Date(actual).Date.CompareTo(wanted.Date);
                    case "Boolean":
                        return Bool(actual).CompareTo(Bool(value.Value));
                    default:
                        return string.Compare(Text(actual), value.Value, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (FormatException)
            {
                throw new FarmException($"The value '{value.Value}' does not fit the type {(string)value.Attribute("Type")}.");
            }
        }

        static DateTime Date(object value) => value is DateTime date ? date
            : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

        static bool Bool(object value) => value is bool flag ? flag : Text(value) == "1" || Node.Same(Text(value), "true");

        static string Text(object value) => value is Principal principal ? principal.Title
            : value is DateTime date ? date.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);

        static int Order(object a, object b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is DateTime da && b is DateTime db) return da.CompareTo(db);
            if (!(a is string) && !(b is string) && a is IConvertible && b is IConvertible && !(a is Principal))
                return Convert.ToDouble(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(b, CultureInfo.InvariantCulture));
            return string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keyword search over the farm: every word of the query (quotes and trailing * dropped, AND
        /// ignored, * alone matches all) must occur in a web's title and description or in an item's
        /// name and text values. Rows carry Title, Path, Author, IsDocument, SiteName, Size, Write.
        /// trimDuplicates keeps one document of each identical content.
        /// </summary>
        public static List<Dictionary<string, object>> Search(Farm farm, string queryText, int rowLimit, bool trimDuplicates)
        {
            // OR, NOT and property restrictions such as title:x are not parsed here and count as
            // plain words that must occur, unlike SharePoint's keyword query language; only an
            // upper-case AND is dropped.
            var words = (queryText ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(w => w != "AND").Select(w => w.Trim('"', '*')).Where(w => w.Length > 0).ToArray();
            bool Matches(IEnumerable<object> values)
            {
                var text = string.Join(" ", values.Where(v => v != null).Select(Text));
                return words.All(w => text.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            var rows = new List<Dictionary<string, object>>();
            var seen = new HashSet<string>();
            foreach (var web in farm.Sites.SelectMany(s => s.AllWebs))
            {
                if (Matches(new object[] { web.Title, web.Description }))
                    rows.Add(Row(web.Title, web.Url, web.Site.Users.FirstOrDefault(u => u.IsSiteAdmin), false, web, 0, web.Created));
                foreach (var item in web.Lists.SelectMany(l => l.Items))
                {
                    var textFields = item.List.Fields.Where(f => f.TypeAsString == "Text" || f.TypeAsString == "Note" || f.TypeAsString == "Choice" || f.InternalName == "FileLeafRef");
                    if (!Matches(textFields.Select(f => item[f.InternalName]))) continue;
                    var file = item.Entry as File;
                    if (file != null && trimDuplicates && !seen.Add(Convert.ToBase64String(System.Security.Cryptography.SHA256.Create().ComputeHash(file.Bytes)))) continue;
                    var path = item.Entry != null ? item.FileRef : Farm.Combine(item.List.RootFolder.ServerRelativeUrl, "DispForm.aspx?ID=" + item.Id);
                    rows.Add(Row((item["Title"] as string) ?? item.FileLeafRef, farm.Absolute(path), item.Author, file != null, web, file?.Length ?? 0, item.Modified));
                }
            }
            // Rows keep the order in which webs and items were visited, not a relevance ranking as
            // in SharePoint search.
            return rows.Take(rowLimit > 0 ? rowLimit : rows.Count).ToList();
        }

        static Dictionary<string, object> Row(string title, string path, User author, bool isDocument, Web web, long size, DateTime write) => new Dictionary<string, object>
        {
            ["Title"] = title, ["Path"] = path, ["Author"] = author?.Title, ["IsDocument"] = isDocument,
            ["SiteName"] = web.Url, ["Size"] = size, ["Write"] = write,
        };
    }
}
