// InSP stand-in, written for this project from the calls WebServiceClient makes; it is not the
// nsoftware InSP library. The three components over the farm: Spsite (a site's lists, libraries,
// columns and sub-sites), Splist (a list's items and attachments) and Spdocuments (a library's
// folders and files). Each operation is one Call; its events are raised after the call with the
// farm's content.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SharePointStandIn;
using IO = System.IO;

namespace nsoftware.InSP
{
    public class SpsiteListEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public string Created { get; set; }
        public string Modified { get; set; }
        public int ItemCount { get; set; }
        /// <summary>The list's template number.</summary>
        public int ListType { get; set; }
        /// <summary>The list's base type: 0 list, 1 library, 3 discussion, 4 survey, 5 issues.</summary>
        public int ListBaseType { get; set; }
    }

    public class SpsiteDocumentLibraryEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class SpsiteColumnEventArgs : EventArgs
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>The column that stores the field's values; every farm field is stored.</summary>
        public string ColumnName { get; set; }
        public string ColumnType { get; set; }
        public bool IsRequired { get; set; }
    }

    public class SpsiteSubSiteEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string URL { get; set; }
    }

    public class SplistAttachmentEventArgs : EventArgs
    {
        public string URL { get; set; }
    }

    public class SpdocumentsDocumentEventArgs : EventArgs
    {
        public string FileName { get; set; }
        /// <summary>The server-relative URL.</summary>
        public string FileReference { get; set; }
        public string Created { get; set; }
        public string Modified { get; set; }
        public string Author { get; set; }
        public string CheckedOutBy { get; set; }
        /// <summary>The version label; the farm keeps no versions, so it is empty.</summary>
        public string SourceControlVersion { get; set; }
        public bool IsFolder { get; set; }
    }

    public enum ColumnUpdateOps { Add, Delete }

    /// <summary>A column to send with UpdateListColumns: Add takes the field schema in RawXML, Delete the Name.</summary>
    public class SPColumn
    {
        public SPColumn() { }
        public SPColumn(string name, string displayName) { Name = name; }
        public string Name { get; set; }
        public string RawXML { get; set; }
        public ColumnUpdateOps UpdateOp { get; set; }
    }

    /// <summary>An item's fields as FieldCount slots; FieldIndex picks the slot FieldName and FieldValue read and write.</summary>
    public class SPItem
    {
        readonly List<string> names = new List<string>(), values = new List<string>();

        public int FieldCount
        {
            get => names.Count;
            set
            {
                while (names.Count < value) { names.Add(null); values.Add(null); }
                names.RemoveRange(value, names.Count - value);
                values.RemoveRange(value, values.Count - value);
            }
        }

        public int FieldIndex { get; set; }
        public string FieldName { get => names[FieldIndex]; set => names[FieldIndex] = value; }
        public string FieldValue { get => values[FieldIndex]; set => values[FieldIndex] = value; }

        /// <summary>The values by field name, an ows_ prefix (as listed items carry) left out.</summary>
        internal Dictionary<string, object> Values() => Enumerable.Range(0, names.Count)
            .ToDictionary(i => names[i].StartsWith("ows_") ? names[i].Substring(4) : names[i], i => (object)values[i], StringComparer.OrdinalIgnoreCase);
    }

    public class Spsite : Component<SpsiteAuthSchemes, SpsiteSSLServerAuthenticationEventArgs>
    {
        public Spsite(string runtimeLicense) : base(runtimeLicense) { }

        public delegate void OnListHandler(object sender, SpsiteListEventArgs e);
        public delegate void OnDocumentLibraryHandler(object sender, SpsiteDocumentLibraryEventArgs e);
        public delegate void OnColumnHandler(object sender, SpsiteColumnEventArgs e);
        public delegate void OnSubSiteHandler(object sender, SpsiteSubSiteEventArgs e);
        public event OnListHandler OnList;
        public event OnDocumentLibraryHandler OnDocumentLibrary;
        public event OnColumnHandler OnColumn;
        public event OnSubSiteHandler OnSubSite;
        public List<SPColumn> Columns { get; } = new List<SPColumn>();

        public void ListLists()
        {
            foreach (var e in Call(web => web.Lists.Select(l => new SpsiteListEventArgs
            {
                Title = l.Title, Id = l.Id.ToString("B"), Description = l.Description, Created = Text(l.Created),
                Modified = Text(l.LastItemModifiedDate), ItemCount = l.ItemCount, ListType = l.BaseTemplate, ListBaseType = l.BaseType,
            }).ToList()))
                OnList?.Invoke(this, e);
        }

        public void ListLibraries()
        {
            foreach (var e in Call(web => web.Lists.Where(l => l.IsLibrary).Select(l => new SpsiteDocumentLibraryEventArgs { Title = l.Title, Description = l.Description }).ToList()))
                OnDocumentLibrary?.Invoke(this, e);
        }

        /// <summary>Raises OnColumn for each field and keeps the list's schema as the SOAPResponse setting.</summary>
        public void DescribeList(string list)
        {
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/", sp = "http://schemas.microsoft.com/sharepoint/soap/";
            string Flag(bool value) => value ? "TRUE" : "FALSE";
            var fields = Call(web =>
            {
                var found = Find(web, list);
                Keep("SOAPResponse", new XElement(soap + "Envelope", new XElement(soap + "Body", new XElement(sp + "GetListResponse", new XElement(sp + "GetListResult",
                    new XElement(sp + "List", new XAttribute("ID", found.Id.ToString("B")), new XAttribute("Title", found.Title), new XAttribute("RootFolder", found.RootFolder.ServerRelativeUrl),
                        new XElement(sp + "Fields", found.Fields.Select(f => new XElement(sp + "Field", new XAttribute("Name", f.InternalName), new XAttribute("DisplayName", f.Title),
                            new XAttribute("Type", f.TypeAsString), new XAttribute("Required", Flag(f.Required)), new XAttribute("ReadOnly", Flag(f.ReadOnlyField)), new XAttribute("Hidden", Flag(f.Hidden)))))))))).ToString());
                return found.Fields.Select(f => new SpsiteColumnEventArgs { Name = f.InternalName, DisplayName = f.Title, ColumnName = f.InternalName, ColumnType = f.TypeAsString, IsRequired = f.Required }).ToList();
            });
            foreach (var e in fields) OnColumn?.Invoke(this, e);
        }

        public void AddList(string title, string description, int templateId) => Call(web => web.AddList(title, description, templateId));

        /// <summary>Adds and deletes the list's columns as Columns says.</summary>
        public void UpdateListColumns(string list) => Call(web =>
        {
            var found = Find(web, list);
            foreach (var column in Columns)
                if (column.UpdateOp == ColumnUpdateOps.Delete) found.FieldOf(column.Name).Delete();
                else found.AddField(column.RawXML, false);
        });

        /// <summary>Sets one property (Title, Description, OnQuickLaunch, EnableAttachments, EnableVersioning) of the list with this title or ID.</summary>
        public void UpdateList(string list, string property, string value) => Call(web => Find(web, list).Update(new Dictionary<string, object> { [property] = value }));

        public void DeleteList(string list) => Call(web => Find(web, list).Delete());

        public void ListSubSites()
        {
            foreach (var e in Call(web => web.Webs.Select(w => new SpsiteSubSiteEventArgs { Title = w.Title, URL = w.Url }).ToList()))
                OnSubSite?.Invoke(this, e);
        }

        internal static List Find(Web web, string list) => Guid.TryParse(list, out var id) && web.Lists.FirstOrDefault(l => l.Id == id) is List byId ? byId : web.GetList(list);
    }

    public class Splist : Component<SplistAuthSchemes, SplistSSLServerAuthenticationEventArgs>
    {
        public Splist(string runtimeLicense) : base(runtimeLicense) { }

        public delegate void OnAttachmentHandler(object sender, SplistAttachmentEventArgs e);
        public event OnAttachmentHandler OnAttachment;
        /// <summary>The list's title or ID.</summary>
        public string List { get; set; }
        /// <summary>A CAML view (or query); none pages by the default view's row limit.</summary>
        public string Query { get; set; }
        public List<SPItem> Items { get; } = new List<SPItem>();
        /// <summary>Where the next ListItems goes on; empty when the last page was listed.</summary>
        public string ItemMarker { get; private set; } = "";

        /// <summary>
        /// Lists the next page of items (in the Subfolder setting's folder, else the list's root) into
        /// Items, each with its ows_ fields (the IncludedFields setting's, else all) that have a value.
        /// </summary>
        public void ListItems()
        {
            var page = Call(web =>
            {
                var list = Spsite.Find(web, List);
                var items = Caml.Query(list, Query ?? $"<View><RowLimit>{list.DefaultView?.RowLimit ?? 0}</RowLimit></View>", Setting("Subfolder"), ItemMarker, out var next, out _);
                var names = Setting("IncludedFields")?.Split(',') ?? list.Fields.Select(f => f.InternalName).ToArray();
                ItemMarker = next ?? "";
                return items.Select(i => names.Select(n => (Name: "ows_" + n, Value: Text(i[n]))).Where(f => !string.IsNullOrEmpty(f.Value)).ToList()).ToList();
            });
            Items.Clear();
            foreach (var fields in page)
            {
                var item = new SPItem { FieldCount = fields.Count };
                for (item.FieldIndex = 0; item.FieldIndex < fields.Count; item.FieldIndex++)
                {
                    item.FieldName = fields[item.FieldIndex].Name;
                    item.FieldValue = fields[item.FieldIndex].Value;
                }
                Items.Add(item);
            }
        }

        /// <summary>Adds each of Items, in the Subfolder setting's folder if there is one.</summary>
        public void AddItems() => Call(web =>
        {
            var list = Spsite.Find(web, List);
            foreach (var item in Items) list.AddItem(Setting("Subfolder"), false, null).Update(item.Values());
        });

        /// <summary>Updates the item each of Items names by its ID field with the other fields.</summary>
        public void UpdateItems() => Call(web =>
        {
            foreach (var values in Items.Select(i => i.Values()))
            {
                var item = Item(web, values["ID"]);
                values.Remove("ID");
                item.Update(values);
            }
        });

        public void DeleteItems() => Call(web => { foreach (var item in Items) Item(web, item.Values()["ID"]).Delete(); });

        public void ListAttachments(string itemId)
        {
            foreach (var e in Call(web => Item(web, itemId).Attachments.Select(f => new SplistAttachmentEventArgs { URL = web.Farm.Absolute(f.ServerRelativeUrl) }).ToList()))
                OnAttachment?.Invoke(this, e);
        }

        public void AddAttachment(string itemId, string fileName)
        {
            var bytes = IO.File.ReadAllBytes(fileName);
            Call(web => Item(web, itemId).AddAttachment(IO.Path.GetFileName(fileName), bytes));
        }

        /// <summary>Deletes the attachment at this URL of the item.</summary>
        public void DeleteAttachment(string itemId, string url) => Call(web =>
        {
            var file = web.Farm.FindEntry(url) as File;
            if (file == null || !Item(web, itemId).Attachments.Contains(file)) throw new InSPException(404, $"The item {itemId} has no attachment {url}.");
            file.Delete();
        });

        Item Item(Web web, object id) => Spsite.Find(web, List).GetItem(Convert.ToInt32(id));
    }

    public class Spdocuments : Component<SpdocumentsAuthSchemes, SpdocumentsSSLServerAuthenticationEventArgs>
    {
        public Spdocuments(string runtimeLicense) : base(runtimeLicense) { }

        public delegate void OnDocumentHandler(object sender, SpdocumentsDocumentEventArgs e);
        public event OnDocumentHandler OnDocument;
        /// <summary>The library's folder the names are relative to (see Folder); it may name a sub-folder.</summary>
        public string DocumentLibrary { get; set; }
        /// <summary>The local file that Get writes and Add and CheckIn read.</summary>
        public string LocalFile { get; set; }

        /// <summary>Raises OnDocument for every folder and file at every level below the Subfolder setting's folder, else DocumentLibrary's.</summary>
        public void List()
        {
            foreach (var e in Call(web => Folder(web, Setting("Subfolder") ?? DocumentLibrary).Subtree.Skip(1).Where(x => x.Item != null).Select(x => new SpdocumentsDocumentEventArgs
            {
                FileName = x.Name, FileReference = x.ServerRelativeUrl, Created = Text(x.TimeCreated), Modified = Text(x.TimeLastModified),
                Author = Text(x.Item.Author), CheckedOutBy = Text((x as File)?.CheckedOutBy), SourceControlVersion = "", IsFolder = x is Folder,
            }).ToList()))
                OnDocument?.Invoke(this, e);
        }

        public void Get(string name) => IO.File.WriteAllBytes(LocalFile, Call(web => File(web, name).Bytes));

        /// <summary>Saves LocalFile as the named file, replacing one that is there.</summary>
        public void Add(string name)
        {
            var bytes = IO.File.ReadAllBytes(LocalFile);
            Call(web => web.SaveFile(Farm.Combine(Folder(web, DocumentLibrary).ServerRelativeUrl, name), bytes, true));
        }

        public void Delete(string name) => Call(web => Entry(web, name).Delete());

        /// <summary>Checks the file in, with LocalFile as its new content when set.</summary>
        public void CheckIn(string name, string comment)
        {
            var bytes = string.IsNullOrEmpty(LocalFile) ? null : IO.File.ReadAllBytes(LocalFile);
            Call(web =>
            {
                var file = File(web, name);
                if (bytes != null) file.SetContent(bytes);
                file.CheckIn(comment);
            });
        }

        public void CheckOut(string name) => Call(web => File(web, name).CheckOut());

        public void DiscardCheckout(string name) => Call(web => File(web, name).UndoCheckOut());

        /// <summary>Renames a file or folder; a new name with a path moves it there, relative to DocumentLibrary.</summary>
        public void Rename(string name, string newName) => Call(web =>
        {
            var entry = Entry(web, name);
            if (newName.Contains("/")) entry.MoveTo(Farm.Combine(Folder(web, DocumentLibrary).ServerRelativeUrl, newName), false);
            else entry.Rename(newName);
        });

        public void AddFolder(string name) => Call(web => Folder(web, DocumentLibrary).AddFolder(name, true));

        Entry Entry(Web web, string name) => web.GetEntry(Farm.Combine(Folder(web, DocumentLibrary).ServerRelativeUrl, name.Replace('\\', '/')))
            ?? throw new InSPException(404, $"There is no file or folder '{name}' in {DocumentLibrary}.");

        File File(Web web, string name) => Entry(web, name) as File ?? throw new InSPException(404, $"'{name}' in {DocumentLibrary} is not a file.");
    }
}
