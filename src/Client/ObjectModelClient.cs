/*
 * Performs SharePoint operations over the client object model for one configured server: lists and
 * their items, library files and folders, item attachments, subsites and templates, search,
 * groups, role definitions and permissions, list views, and workflows. Every public operation
 * creates its own ClientContext through InvokeCreateClientContext, which probes the endpoint,
 * signs in according to the server version and auth mode, and attaches proxy, client certificate
 * and timeout; the context is disposed when the operation ends. Work is queued on the context and
 * sent in batches by ExecuteQuery, so a value on a loaded object can be read only after the round
 * trip that loads it. Item reads page through results with ListItemCollectionPosition and flatten
 * rows into a string DataSet through ReplaceColumnName and GetFieldValues. The only shared state
 * is the server settings object, which the session-saving path can update through its Authenticate
 * method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Search.Query;
using Microsoft.SharePoint.Client.WorkflowServices;
using SP = Microsoft.SharePoint.Client;
using Microsoft.SharePoint.Client.Workflow;
using AutoMate.Utilities.v11.Filter;
using AutoMate.Utilities.v11;
using AutoMate.Plugins.Types;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Client
{
    /// <summary>
    /// Implements the Core SharePoint interfaces with no connection kept between calls: each public
    /// method builds, uses and disposes its own context, so the methods can be called in any order
    /// and a failed call leaves no context open.
    /// </summary>
    public class ObjectModelClient : Core.ISharePoint, Core.ISharePointList, Core.ISharePointFile, Core.ISharePointSite, Core.ISharePointGroup, Core.ISharePointRole, Core.ISharePointView, Core.ISharePointWorkflow
    {
        #region private members
        /// <summary>
        /// Holds the connection settings that InvokeCreateClientContext reads: site URL, version,
        /// auth mode, credentials, stored session data, proxy, certificate path and timeout. The
        /// session-saving handlers write back into this object through Authenticate.
        /// </summary>
        private readonly Constructs.ServerConstruct _sharePointServer;
        #endregion

        #region constructors
        public ObjectModelClient(Constructs.ServerConstruct sharePointServer)
        {
            // Null is rejected here, so later methods can read the server settings without
            // checking for null.
            _sharePointServer = sharePointServer ?? throw new System.ArgumentNullException(nameof(sharePointServer));
        }
        #endregion

        #region public methods
        /// <summary>
        /// Forces one full authentication round trip with the session-saving flag set, so a
        /// successful sign-in is handed to _sharePointServer.Authenticate. Loading only the web
        /// Title keeps the request small. Any endpoint or authentication failure propagates as an
        /// exception.
        /// </summary>
        public void ValidateSessionAuthentication()
        {
            using var context = InvokeCreateClientContext(true);
            context.Load(context.Web, x => x.Title);
            context.ExecuteQuery();
        }
        #endregion

        #region ISharePointList methods
        /// <summary>
        /// Loads the whole list collection in one round trip and copies each list's metadata into a
        /// ListConstruct as strings. Dates, ids and counts are formatted with ToString under the
        /// current culture. Title, Description and Parent stay unset when the server value is
        /// empty.
        /// </summary>
        public List<Datasets.ListDataset> GetLists()
        {
            List<Datasets.ListDataset> listDatasets = new List<Datasets.ListDataset>();
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                ListCollection lists = oWebsite.Lists;

                // Load with no property selector requests the lists' default properties. The loop
                // reads them only after ExecuteQuery has filled them.
                clientContext.Load(lists);
                clientContext.ExecuteQuery();

                foreach (List list in lists)
                {
                    var listConstruct = new Constructs.ListConstruct();

                    if (!string.IsNullOrEmpty(list.Title))
                        listConstruct.Title = list.Title;

                    if (!string.IsNullOrEmpty(list.Description))
                        listConstruct.Description = list.Description;

                    listConstruct.Created = list.Created.ToString();

                    listConstruct.Id = list.Id.ToString();

                    if (!string.IsNullOrEmpty(list.ParentWebUrl))
                        listConstruct.Parent = list.ParentWebUrl;

                    listConstruct.BaseTemplate = list.BaseTemplate.ToString();
                    listConstruct.BaseType = list.BaseType.ToString();

                    listConstruct.Created = list.Created.ToString();
                    listConstruct.Modified = list.LastItemModifiedDate.ToString();
                    listConstruct.ItemCount = list.ItemCount.ToString();

                    listDatasets.Add(listConstruct);
                }
            }
            return listDatasets;
        }
        /// <summary>
        /// Returns the titles of the site's lists, optionally only document libraries. Include
        /// limits the server response to Title, and the BaseType filter is part of the LoadQuery
        /// expression, so the server applies it. Lists with an empty title are left out.
        /// </summary>
        public List<string> GetListTitles(bool onlyDocumentLibrary)
        {
            List<string> titles = new List<string>();
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                ListCollection oList = oWebsite.Lists;

                IQueryable<List> query = oList.Include(list => list.Title).Select(list => list);
                if (onlyDocumentLibrary)
                {
                    // The query is rebuilt from the collection instead of chained onto the first
                    // one, so the result is Include(Title) plus the DocumentLibrary filter.
                    query = oList.Include(list => list.Title).Where(list => list.BaseType == BaseType.DocumentLibrary);
                }
                // LoadQuery returns a separate enumerable that only the following ExecuteQuery
                // fills. The results are read from it, not from oList.
                IEnumerable<List> result = clientContext.LoadQuery(query);
                clientContext.ExecuteQuery();

                foreach (var list in result)
                {
                    if (!string.IsNullOrEmpty(list.Title))
                        titles.Add(list.Title);
                }
            }

            return titles;
        }
        /// <summary>
        /// Uses the same query shape as GetListTitles with Description added. Each list with a
        /// non-empty title becomes an ItemConstruct whose Name is that title.
        /// </summary>
        public List<ItemConstruct> GetConstructs(bool onlyDocumentLibrary)
        {
            List<ItemConstruct> constructs = new List<ItemConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                ListCollection oList = oWebsite.Lists;

                IQueryable<List> query = oList.Include(list => list.Title, list => list.Description).Select(list => list);
                if (onlyDocumentLibrary)
                {
                    query = oList.Include(list => list.Title, list => list.Description).Where(list => list.BaseType == BaseType.DocumentLibrary);
                }
                IEnumerable<List> result = clientContext.LoadQuery(query);
                clientContext.ExecuteQuery();

                foreach (var list in result)
                {
                    var item = new ItemConstruct();
                    if (!string.IsNullOrEmpty(list.Title))
                    {
                        item.Name = list.Title;
                        item.Description = list.Description;
                        constructs.Add(item);
                    }
                }
            }

            return constructs;
        }
        /// <summary>
        /// Describes every field of the titled list, hidden and read-only fields included. Required
        /// is rendered as "True" or "False" by bool.ToString. GetByTitle does not contact the
        /// server, so a wrong title surfaces as an exception from ExecuteQuery.
        /// </summary>
        public List<FieldConstruct> DescribeList(string title)
        {
            List<FieldConstruct> columns = new List<FieldConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                Web web = clientContext.Web;
                List list = web.Lists.GetByTitle(title);

                clientContext.Load(list);
                var fields = list.Fields;
                // The field collection has to be loaded on its own; loading the list does not fill
                // its Fields.
                clientContext.Load(fields);
                clientContext.ExecuteQuery();
                foreach (var field in fields)
                {
                    var column = new FieldConstruct();
                    column.InternalName = field.InternalName;
                    column.ColumnName = field.Title;
                    column.Type = field.TypeAsString;
                    column.Required = field.Required.ToString();
                    columns.Add(column);
                }
            }

            return columns;
        }
        /// <summary>
        /// Works like DescribeList but keeps only the fields a caller can set: any field flagged
        /// ReadOnlyField or Hidden is skipped.
        /// </summary>
        public List<FieldConstruct> GetListColumns(string title)
        {
            List<FieldConstruct> columns = new List<FieldConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                List list = oWebsite.Lists.GetByTitle(title);

                clientContext.Load(list);
                var fields = list.Fields;
                clientContext.Load(fields);
                clientContext.ExecuteQuery();
                foreach (var field in fields)
                {
                    if (!field.ReadOnlyField && !field.Hidden)
                    {
                        var column = new FieldConstruct();
                        column.InternalName = field.InternalName;
                        column.ColumnName = field.Title;
                        column.Type = field.TypeAsString;
                        column.Required = field.Required.ToString();
                        columns.Add(column);
                    }
                }
            }

            return columns;
        }
        /// <summary>
        /// Creates the list in two batches. The first adds the list and any field schemas; the
        /// second applies the yes/no switches and calls Update. These switches can only turn
        /// features on: any value other than "yes" (any case) leaves the server default. For
        /// example, EnableVersioning "YES" sets it to true, while "no" leaves it as created.
        /// </summary>
        public void CreateList(Constructs.ListConstruct spList)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;

                ListCreationInformation creationInfo = new ListCreationInformation();
                creationInfo.Title = spList.Title;
                creationInfo.Description = spList.Description;
                // StringToEnum is given DefaultValue as the fallback here, and GenericList for
                // BaseTemplate below. The template enum is cast to int because TemplateType takes
                // the numeric template id.
                QuickLaunchOptions quickLaunch = StringUtilities.StringToEnum(spList.QuickLaunch, QuickLaunchOptions.DefaultValue);
                creationInfo.QuickLaunchOption = quickLaunch;
                ListTemplateType listTemplateType = StringUtilities.StringToEnum(spList.BaseTemplate, ListTemplateType.GenericList);
                creationInfo.TemplateType = (int)listTemplateType;

                // Lists.Add only queues the creation. The returned List proxy can still queue
                // field additions before any round trip.
                List list = oWebsite.Lists.Add(creationInfo);
                if (spList.Fields != null && spList.Fields.Count > 0)
                {
                    foreach (var field in spList.Fields)
                    {
                        // Each field is defined by its SchemaXml, and AddToDefaultView also places
                        // it in the default view. Fields are queued in the order given.
                        list.Fields.AddFieldAsXml(field.SchemaXml, field.AddToDefaultView, AddFieldOptions.DefaultValue);
                    }
                }
                // This first ExecuteQuery creates the list and its fields. If it throws, nothing
                // below runs and no switch is applied.
                clientContext.ExecuteQuery();

                if (!string.IsNullOrEmpty(spList.EnableAttachments))
                {
                    if (spList.EnableAttachments.Equals("yes", StringComparison.OrdinalIgnoreCase))
                        list.EnableAttachments = true;
                }

                if (!string.IsNullOrEmpty(spList.EnableFolderCreation))
                {
                    if (spList.EnableFolderCreation.Equals("yes", StringComparison.OrdinalIgnoreCase))
                        list.EnableFolderCreation = true;
                }

                if (!string.IsNullOrEmpty(spList.EnableVersioning))
                {
                    if (spList.EnableVersioning.Equals("yes", StringComparison.OrdinalIgnoreCase))
                        list.EnableVersioning = true;
                }

                // Update queues the changed properties. Without it, the second ExecuteQuery would
                // carry nothing.
                list.Update();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Queues deletion of the list found by title and sends it. A title that matches no list
        /// makes ExecuteQuery throw.
        /// </summary>
        public void DeleteList(string title)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                List oList = oWebsite.Lists.GetByTitle(title);
                oList.DeleteObject();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Finds the list by its current Title and applies only the settings that were given; an
        /// empty string means leave unchanged. A non-empty yes/no value sets the flag true for
        /// "yes" (any case) and false for anything else. Added fields, removed columns and property
        /// changes all go in one batch with Update.
        /// </summary>
        public void UpdateList(Constructs.ListConstruct spList)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                List oList = oWebsite.Lists.GetByTitle(spList.Title);
                if (!string.IsNullOrEmpty(spList.NewTitle))
                {
                    // The lookup above already used the old title, so the later steps in this
                    // batch still address the same list after the rename.
                    oList.Title = spList.NewTitle;
                }

                if (!string.IsNullOrEmpty(spList.Description))
                {
                    oList.Description = spList.Description;
                }

                // Unlike CreateList, QuickLaunch is read here as a yes/no switch for
                // OnQuickLaunch, not as an enum name.
                if (!string.IsNullOrEmpty(spList.QuickLaunch))
                {
                    if (spList.QuickLaunch.Equals("yes", StringComparison.OrdinalIgnoreCase))
                        oList.OnQuickLaunch = true;
                    else
                        oList.OnQuickLaunch = false;
                }

                if (spList.Fields != null && spList.Fields.Count > 0)
                {
                    foreach (var field in spList.Fields)
                    {
                        oList.Fields.AddFieldAsXml(field.SchemaXml, field.AddToDefaultView, AddFieldOptions.DefaultValue);
                    }
                }

                if (!string.IsNullOrEmpty(spList.RemoveColumns))
                {
                    // RemoveColumns is a comma list of display titles that are not trimmed.
                    // "Notes, Status" yields "Notes" and " Status", and the second lookup then
                    // includes the leading space.
                    string[] columns = spList.RemoveColumns.Split(',');
                    foreach (var column in columns)
                    {
                        SP.Field field = oList.Fields.GetByTitle(column);
                        // The deletion is only queued. A title that matches no field makes the
                        // final ExecuteQuery throw.
                        field.DeleteObject();
                    }
                }

                if (!string.IsNullOrEmpty(spList.EnableAttachments))
                {
                    if (spList.EnableAttachments.Equals("yes", StringComparison.OrdinalIgnoreCase))
                        oList.EnableAttachments = true;
                    else
                        oList.EnableAttachments = false;
                }
                if (!string.IsNullOrEmpty(spList.EnableFolderCreation))
                {
                    if (spList.EnableFolderCreation.Equals("yes", StringComparison.OrdinalIgnoreCase))
                        oList.EnableFolderCreation = true;
                    else
                        oList.EnableFolderCreation = false;
                }

                if (!string.IsNullOrEmpty(spList.EnableVersioning))
                {
                    if (spList.EnableVersioning.Equals("yes", StringComparison.OrdinalIgnoreCase))
                        oList.EnableVersioning = true;
                    else
                        oList.EnableVersioning = false;
                }
                // One Update and one ExecuteQuery send every change queued above.
                oList.Update();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Reads every page of items that match the CAML view XML and flattens them into a DataSet
        /// of strings; returns null when no page has any item. Paging follows
        /// ListItemCollectionPosition: each request resumes where the previous one stopped, and the
        /// loop ends when the server returns no further position. The page size is set by the query
        /// XML.
        /// </summary>
        public DataSet GetListItems(string title, string query, bool preserveColumnNames)
        {
            DataSet dataSet = null;
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                List oList = oWebsite.Lists.GetByTitle(title);

                ListItemCollectionPosition position = null;
                CamlQuery camlQuery;
                ListItemCollection collListItem;
                while (true)
                {
                    // A new CamlQuery is built for each page, so the current position and the
                    // caller's ViewXml go together in each request.
                    camlQuery = new CamlQuery();
                    camlQuery.ListItemCollectionPosition = position;
                    camlQuery.ViewXml = query;
                    collListItem = oList.GetItems(camlQuery);
                    clientContext.Load(collListItem);

                    clientContext.ExecuteQuery();

                    // Read after ExecuteQuery. Null means this was the last page.
                    position = collListItem.ListItemCollectionPosition;

                    if (dataSet is null && collListItem.Count > 0)
                    {
                        // Column headers come from the first item's field keys, renamed by
                        // ReplaceColumnName. Later rows are filled by position, so they line up
                        // with these headers only when their FieldValues list the same keys in the
                        // same order.
                        string[] columns = collListItem[0].FieldValues.Keys.Select(x => ReplaceColumnName(x, preserveColumnNames)).ToArray();
                        // Renaming can make two keys equal; for example, "A_B" and "AB" both
                        // become "AB" when names are not preserved. The array is therefore passed
                        // to Uniquify before it becomes the headers.
                        columns.Uniquify();
                        dataSet = new DataSet(columns);
                    }

                    foreach (ListItem listItem in collListItem)
                    {
                        dataSet?.Rows.Add(dataSet.CreateRow(GetFieldValues(listItem).Cast<object>().ToArray()));
                    }

                    if (position is null)
                    {
                        break;
                    }
                }
            }
            return dataSet;
        }
        /// <summary>
        /// Adds one item whose field values come from fieldData by internal name. A title with '/'
        /// after its first character names a subfolder: "Tasks/Archive" gives list "Tasks" and
        /// FolderUrl "&lt;SiteURL&gt;/Lists/Tasks/Archive". Only the first slash splits, so
        /// "Tasks/A/B" targets folder "A/B", and the list's URL segment must match its title.
        /// </summary>
        public void AddListItem(string title, List<CellDataConstruct> fieldData)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                ListItemCreationInformation creationInformation = new ListItemCreationInformation();
                int index = title.IndexOf(Path.AltDirectorySeparatorChar);
                // The test is index > 0, so a slash at position 0 is not a separator, and the
                // whole string, slash included, is used as the title.
                if (index > 0)
                {
                    string folder = title.Substring(index + 1);
                    title = title.Substring(0, index);
                    creationInformation.FolderUrl = string.Format("{0}/Lists/{1}/{2}", _sharePointServer.SiteURL, title, folder);
                }

                var oList = clientContext.Web.Lists.GetByTitle(title);
                ListItem oListItem = oList.AddItem(creationInformation);
                foreach (var data in fieldData)
                {
                    // Each Name must be a field's internal name. The assignments are queued and
                    // checked only when the batch runs.
                    oListItem[data.Name] = data.Value;
                }
                oListItem.Update();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Deletes items either by a comma list of IDs or, when ids is empty, by every item the
        /// CAML query returns, page by page. In the query path, each page is fetched and its
        /// deletions are sent before the next page is requested.
        /// </summary>
        public void RemoveListItem(string title, string ids, string query)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var oList = clientContext.Web.Lists.GetByTitle(title);
                if (string.IsNullOrEmpty(ids))
                {
                    ListItemCollectionPosition position = null;
                    while (true)
                    {
                        var camlQuery = new CamlQuery();
                        camlQuery.ListItemCollectionPosition = position;
                        camlQuery.ViewXml = query;
                        ListItemCollection collectionListItem = oList.GetItems(camlQuery);
                        clientContext.Load(collectionListItem);
                        clientContext.ExecuteQuery();

                        position = collectionListItem.ListItemCollectionPosition;

                        // DeleteObject removes the item from the loaded collection, so iterating
                        // from the last index down keeps the remaining indexes valid.
                        for (int i = collectionListItem.Count - 1; i >= 0; i--)
                        {
                            collectionListItem[i].DeleteObject();
                        }
                        clientContext.ExecuteQuery();

                        if (position is null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // IDs are not trimmed; each piece of "3,4" goes to GetItemById as is. All
                    // deletions are sent in one ExecuteQuery, so one unknown id makes it throw.
                    string[] idArray = ids.Split(',');
                    foreach (string id in idArray)
                    {
                        ListItem item = oList.GetItemById(id);
                        item.DeleteObject();
                    }
                    clientContext.ExecuteQuery();
                }
            }
        }
        /// <summary>
        /// Sets the listed fields on the item with the given ID and saves them in one batch. Fields
        /// that are not listed keep their values.
        /// </summary>
        public void UpdateListItem(string title, string id, List<CellDataConstruct> fieldData)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var oList = clientContext.Web.Lists.GetByTitle(title);
                var listItem = oList.GetItemById(id);
                foreach (var item in fieldData)
                {
                    listItem[item.Name] = item.Value;
                }
                listItem.Update();
                clientContext.ExecuteQuery();
            }
        }

        #endregion

        #region ISharePointFile methods

        /// <summary>
        /// Uses the same paging and DataSet flattening as GetListItems on the titled library. The
        /// rows hold the library items' field values, not file contents, and the result is null
        /// when nothing matches.
        /// </summary>
        public DataSet GetFiles(string title, string query, bool preserveColumnNames)
        {
            DataSet dataSet = null;
            using (var clientContext = InvokeCreateClientContext())
            {
                List oList = clientContext.Web.Lists.GetByTitle(title);

                ListItemCollectionPosition position = null;
                CamlQuery camlQuery;
                ListItemCollection collListItem;
                while (true)
                {
                    camlQuery = new CamlQuery();
                    camlQuery.ListItemCollectionPosition = position;
                    camlQuery.ViewXml = query;
                    collListItem = oList.GetItems(camlQuery);
                    clientContext.Load(collListItem);

                    clientContext.ExecuteQuery();

                    position = collListItem.ListItemCollectionPosition;

                    if (dataSet is null && collListItem.Count > 0)
                    {
                        string[] columns = collListItem[0].FieldValues.Keys.Select(x => ReplaceColumnName(x, preserveColumnNames)).ToArray();
                        columns.Uniquify();
                        dataSet = new DataSet(columns);
                    }

                    foreach (ListItem listItem in collListItem)
                    {
                        dataSet?.Rows.Add(dataSet.CreateRow(GetFieldValues(listItem).Cast<object>().ToArray()));
                    }

                    if (position is null)
                    {
                        break;
                    }
                }
            }
            return dataSet;
        }
        /// <summary>
        /// Lists the files and folders of the titled list page by page, optionally only inside
        /// subFolderPath, and maps a few fields into ItemConstruct. Each value is read with "as
        /// string", so a field whose value is null or not a string leaves the matching property at
        /// its default.
        /// </summary>
        public List<ItemConstruct> GetAllItems(string title, string subFolderPath)
        {
            var fileCrList = new List<ItemConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                List list = clientContext.Web.Lists.GetByTitle(title);
                CamlQuery camlQuery;
                ListItemCollectionPosition position = null;
                ListItemCollection listItems;
                while (true)
                {
                    camlQuery = new CamlQuery();
                    // FolderServerRelativeUrl limits the query to that folder. No ViewXml is set,
                    // so no CAML filter applies.
                    if (!string.IsNullOrEmpty(subFolderPath))
                        camlQuery.FolderServerRelativeUrl = subFolderPath;

                    camlQuery.ListItemCollectionPosition = position;
                    listItems = list.GetItems(camlQuery);
                    clientContext.Load(listItems);
                    clientContext.ExecuteQuery();

                    position = listItems.ListItemCollectionPosition;

                    foreach (ListItem listItem in listItems)
                    {
                        var fileCr = new ItemConstruct();
                        fileCr.Name = listItem["FileLeafRef"] as string;
                        fileCr.Path = listItem["FileRef"] as string;
                        var lastModifiedDate = listItem["Last_x0020_Modified"] as string;
                        if (!string.IsNullOrWhiteSpace(lastModifiedDate))
                        {
                            // Convert.ToDateTime parses with the current culture, so text in a
                            // format that culture does not accept throws FormatException.
                            fileCr.Date = Convert.ToDateTime(lastModifiedDate);
                        }
                        var fileSize = listItem["File_x0020_Size"] as string;
                        if (!string.IsNullOrWhiteSpace(fileSize))
                        {
                            // A size text of "2048" gives Size 2048. Non-numeric text throws
                            // FormatException.
                            fileCr.Size = Convert.ToInt64(fileSize);
                        }
                        var fSObjType = listItem["FSObjType"] as string;
                        if (!string.IsNullOrWhiteSpace(fSObjType))
                        {
                            // The FSObjType text is converted to int and cast straight to
                            // ItemType, with no check that the number is a defined member.
                            fileCr.Type = (ItemType)Convert.ToInt32(fSObjType);
                        }

                        fileCrList.Add(fileCr);
                    }

                    if (position is null)
                    {
                        break;
                    }
                }
            }
            return fileCrList;
        }
        /// <summary>
        /// Collects the library files whose names pass the wildcard include and exclude masks and
        /// whose modified date passes the optional older and newer limits. A file is returned only
        /// when Source is non-blank and matches, so an empty Source yields an empty list. Example:
        /// with Source "*.csv" and ExcludeMask "tmp*", "report.csv" is kept, "tmp1.csv" is excluded
        /// and "notes.txt" never matches.
        /// </summary>
        public List<FileConstruct> GetRemoteFileList(string title, string subFolderPath, FilterConstruct filterConstruct)
        {
            var fileCrList = new List<FileConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                List list = clientContext.Web.Lists.GetByTitle(title);
                CamlQuery camlQuery;
                ListItemCollectionPosition position = null;
                ListItemCollection listItems;
                Regex filterExpr = null;
                Regex excludeExpr = null;
                // Both regexes are built once, before paging, and reused for every item.
                if(!string.IsNullOrWhiteSpace(filterConstruct.Source))
                    filterExpr = GetRegexFromExpression(filterConstruct.Source);
                if(!string.IsNullOrWhiteSpace(filterConstruct.ExcludeMask))
                    excludeExpr = GetRegexFromExpression(filterConstruct.ExcludeMask);
                
                while (true)
                {
                    camlQuery = new CamlQuery();
                    if (!string.IsNullOrEmpty(subFolderPath))
                        camlQuery.FolderServerRelativeUrl = subFolderPath;

                    // Both CAML views filter on FSObjType equal to 0 and differ only in scope.
                    // Without SubFolder, only the folder's direct contents are queried; with it,
                    // Scope='RecursiveAll' walks the whole tree below.
                    if (!filterConstruct.SubFolder)
                    {
                        camlQuery.ViewXml = @"
                                    <View>
                                      <Query>
                                        <Where>
                                          <Eq>
                                            <FieldRef Name='FSObjType'/>
                                            <Value Type='Int'>0</Value>
                                          </Eq>
                                        </Where>
                                      </Query>
                                    </View>                  
                                    ";
                    }
                    else
                    {
                        camlQuery.ViewXml = @"
                                    <View Scope='RecursiveAll'>
                                      <Query>
                                        <Where>
                                          <Eq>
                                            <FieldRef Name='FSObjType'/>
                                            <Value Type='Int'>0</Value>
                                          </Eq>
                                        </Where>
                                      </Query>
                                    </View>                  
                                    ";
                    }
                    camlQuery.ListItemCollectionPosition = position;
                    listItems = list.GetItems(camlQuery);
                    clientContext.Load(listItems);
                    clientContext.ExecuteQuery();

                    position = listItems.ListItemCollectionPosition;

                    foreach (ListItem listItem in listItems)
                    {
                        var name = listItem["FileLeafRef"] as string;
                        // If FileLeafRef is missing, "as string" gives null and Regex.IsMatch
                        // throws ArgumentNullException.
                        if (filterExpr != null && filterExpr.IsMatch(name))
                        {
                            if (excludeExpr == null || excludeExpr.IsMatch(name) == false)
                            {
                                var fileCr = new FileConstruct();
                                fileCr.FullName = listItem["FileRef"] as string;
                                var lastModifiedDate = listItem["Last_x0020_Modified"] as string;
                                if (!string.IsNullOrWhiteSpace(lastModifiedDate))
                                {
                                    fileCr.ModifiedDate = Convert.ToDateTime(lastModifiedDate);
                                }
                                var fileSize = listItem["File_x0020_Size"] as string;
                                if (!string.IsNullOrWhiteSpace(fileSize))
                                {
                                    fileCr.Size = Convert.ToInt64(fileSize);
                                }
                                // Both date limits must pass. Each check returns true when its
                                // limit is switched off.
                                if (IsOlderthan(fileCr.ModifiedDate, filterConstruct) && IsNewerthan(fileCr.ModifiedDate, filterConstruct))
                                {
                                    fileCrList.Add(fileCr);
                                }
                            }
                        }
                    }

                    if (position is null)
                    {
                        break;
                    }
                }
            }
            return fileCrList;
        }

        /// <summary>
        /// Keeps files modified at or before OlderDateTime, because CompareTo returns 1 only when
        /// fileDate is later. For example, with a limit of 10:00, a file at 10:00 compares 0 and
        /// passes, and one at 10:01 compares 1 and fails. CompareTo compares ticks only and ignores
        /// DateTimeKind.
        /// </summary>
        private static bool IsOlderthan(DateTime fileDate, FilterConstruct filter)
        {
            if (!filter.IsOlder)
                return true;
            int isOlder = fileDate.CompareTo(filter.OlderDateTime);
            if (isOlder == 1)
                return false;

            return true;
        }

        /// <summary>
        /// Keeps only files modified strictly after NewerDateTime; an equal time compares 0 and
        /// fails. With both limits on, the window runs from just after NewerDateTime up to and
        /// including OlderDateTime.
        /// </summary>
        private static bool IsNewerthan(DateTime fileDate, FilterConstruct filter)
        {
            if (!filter.IsNewer)
                return true;
            int isNewer = fileDate.CompareTo(filter.NewerDateTime);
            if (isNewer == 1)
                return true;

            return false;
        }

        /// <summary>
        /// Turns a file mask into an anchored, case-insensitive regex. All text is escaped first,
        /// then an escaped '*' becomes '.*' and an escaped '?' becomes '.'. Example: "*.txt"
        /// escapes to "\*\.txt" and becomes "^.*\.txt$", which matches "A.TXT" but not "a.txt.bak".
        /// Singleline lets the wildcards match newline characters too. Null gives null.
        /// </summary>
        internal static Regex GetRegexFromExpression(string expr)
        {
            if (expr is null) return null;
            string pattern = Regex.Escape(expr);
            pattern = pattern.Replace(@"\*", ".*").Replace(@"\?", ".");
            return new Regex("^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Writes a server file to a local path, creating the file or truncating an existing one.
        /// The OpenBinaryStream route is used only for SharePoint Online with AADAppOnly, SPAppOnly
        /// or AADDelegated. Every other case, including Online with Default or Interactive and all
        /// on-premises servers, uses OpenBinaryDirect.
        /// </summary>
        public void DownloadFile(string serverRelativeUrl, string fileName)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                // The condition reduces to: Online and the mode is AADAppOnly, SPAppOnly or
                // AADDelegated. For Default, !(true && true) is false and the AADDelegated test is
                // false, so control goes to the else branch.
                if (_sharePointServer.Version == Actions.ServerType.SharePointOnline && (!(_sharePointServer.SPOAuthMode != Actions.SharePointOnlineAuthMode.AADAppOnly && _sharePointServer.SPOAuthMode != Actions.SharePointOnlineAuthMode.SPAppOnly) || _sharePointServer.SPOAuthMode == Actions.SharePointOnlineAuthMode.AADDelegated))
                {
                    var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                    // The first round trip loads the file. OpenBinaryStream only queues the stream
                    // request, and the second ExecuteQuery fills clientResult.Value.
                    clientContext.Load(file);
                    clientContext.ExecuteQuery();
                    var clientResult = file.OpenBinaryStream();
                    clientContext.Load(file);
                    clientContext.ExecuteQuery();

                    using (var fileStream = new FileStream(fileName, FileMode.Create))
                    {
                        // The stream is copied while the context is still open, before the using
                        // block disposes it.
                        CopyStream(clientResult.Value, fileStream);
                    }
                }
                else
                {
                    // OpenBinaryDirect sends its own request right away instead of going through
                    // ExecuteQuery.
                    using (var fileInfo = SP.File.OpenBinaryDirect(clientContext, serverRelativeUrl))
                    using (var fileStream = new FileStream(fileName, FileMode.Create))
                    {
                        CopyStream(fileInfo.Stream, fileStream);
                    }
                }
            }
        }
        /// <summary>
        /// Uploads a local file to serverRelativeUrl with the same mode split as DownloadFile. The
        /// app-only and delegated Online modes use Files.Add on the web root folder; all other
        /// cases use SaveBinaryDirect. The local file stays open for reading until the upload
        /// request has been sent.
        /// </summary>
        public void UploadFile(string fileName, string serverRelativeUrl, bool overwrite)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    if (_sharePointServer.Version == Actions.ServerType.SharePointOnline && (!(_sharePointServer.SPOAuthMode != Actions.SharePointOnlineAuthMode.AADAppOnly && _sharePointServer.SPOAuthMode != Actions.SharePointOnlineAuthMode.SPAppOnly) || _sharePointServer.SPOAuthMode == Actions.SharePointOnlineAuthMode.AADDelegated))
                    {
                        // The file goes into the root folder's file collection with Url set to
                        // serverRelativeUrl. Overwrite decides whether an existing file at that
                        // URL is replaced.
                        var folder = clientContext.Web.RootFolder;
                        FileCreationInformation fileCreationInfo = new FileCreationInformation()
                        {
                            Url = serverRelativeUrl,
                            ContentStream = fileStream,
                            Overwrite = overwrite
                        };
                        folder.Files.Add(fileCreationInfo);
                        folder.Update();
                        clientContext.ExecuteQuery();
                    }
                    else
                    {
                        // SaveBinaryDirect sends the stream immediately, so no ExecuteQuery
                        // follows it.
                        SP.File.SaveBinaryDirect(clientContext, serverRelativeUrl, fileStream, overwrite);
                    }

                }
            }
        }
        /// <summary>
        /// Writes metadata to the list item behind a file and returns the item's UniqueId as text,
        /// or an empty string when the loaded fields have none. Only keys already present in the
        /// item's field values, with non-empty values, are written, so unknown internal names are
        /// skipped silently. The second round trip happens only when metaTags has entries.
        /// </summary>
        public void SetMetatags(string serverRelativeUrl, string library, Dictionary<string, string> metaTags, out string uniqueId)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                clientContext.Load(file);
                // ListItemAllFields is loaded so that FieldValues can be checked for each key
                // before anything is written.
                clientContext.Load(file.ListItemAllFields);
                clientContext.ExecuteQuery();

                if (metaTags != null && metaTags.Any())
                {
                    foreach (var key in metaTags)
                    {
                        if (file.ListItemAllFields.FieldValues.ContainsKey(key.Key) && !string.IsNullOrEmpty(key.Value))
                        {
                            file.ListItemAllFields[key.Key] = key.Value;
                        }
                    }
                    file.ListItemAllFields.Update();
                    clientContext.ExecuteQuery();
                }

                // UniqueId is read from the field values fetched by the first round trip.
                uniqueId = file.ListItemAllFields.FieldValues.ContainsKey("UniqueId") ? file.ListItemAllFields["UniqueId"].ToString() : string.Empty;
            }
        }
        /// <summary>
        /// Turns user metatags given by display name into a dictionary keyed by internal field
        /// name, the form SetMetatags checks against. Blank values are skipped, names with no field
        /// whose Title matches exactly (case-sensitive) are dropped, and a later tag for the same
        /// field overwrites an earlier one. Example: {Name "Project Code", Value "X1"} with a field
        /// titled "Project Code" and internal name "ProjectCode" yields ["ProjectCode"] = "X1".
        /// </summary>
        public Dictionary<string, string> GetMetatags(string library, IList<MetatagConstruct> userMetatags)
        {
            var metaTagDict = new Dictionary<string, string>();
            List oList;
            using (var clientContext = InvokeCreateClientContext())
            {
                oList = clientContext.Web.Lists.GetByTitle(library);
                clientContext.Load(oList);
                clientContext.Load(oList.Fields);
                clientContext.ExecuteQuery();

                foreach (var mt in userMetatags)
                {
                    if (string.IsNullOrWhiteSpace(mt.Value))
                        continue;

                    // The fields were loaded above, so FirstOrDefault runs in memory. If two
                    // fields share a title, the first in collection order wins.
                    var field = oList.Fields.FirstOrDefault(x => x.Title == mt.Name);
                    if (field != null)
                    {
                        if (metaTagDict.ContainsKey(field.InternalName))
                        {
                            metaTagDict[field.InternalName] = mt.Value;
                        }
                        else
                            metaTagDict.Add(field.InternalName, mt.Value);
                    }
                }
            }

            return metaTagDict;
        }
        /// <summary>
        /// Returns file.Exists after loading the file. Any exception, whether from a missing file,
        /// bad credentials or an unreachable endpoint, is swallowed and reported as false.
        /// </summary>
        public bool FileExist(string serverRelativeUrl)
        {
            try
            {
                using (var clientContext = InvokeCreateClientContext())
                {
                    var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                    clientContext.Load(file);
                    clientContext.ExecuteQuery();
                    return file.Exists;
                }
            }
            catch { }

            return false;
        }
        /// <summary>
        /// Returns true when the folder loads and false on any exception, so a failed connection
        /// looks the same as a missing folder.
        /// </summary>
        public bool FolderExist(string serverRelativeUrl)
        {
            try
            {
                using (var clientContext = InvokeCreateClientContext())
                {
                    var folder = clientContext.Web.GetFolderByServerRelativeUrl(serverRelativeUrl);
                    clientContext.Load(folder);
                    clientContext.ExecuteQuery();
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Returns the server-relative URL of the library's root folder. It returns an empty string
        /// when the library is not found, the URL is blank, or anything else throws.
        /// </summary>
        public string GetLibraryRelativeUrl(string library)
        {
            try
            {
                using (var clientContext = InvokeCreateClientContext())
                {
                    var web = clientContext.Web;
                    var list = web.Lists.GetByTitle(library);
                    var folder = list.RootFolder;
                    clientContext.Load(folder);
                    clientContext.ExecuteQuery();
                    if (folder != null)
                    {
                        if (!string.IsNullOrWhiteSpace(folder.ServerRelativeUrl))
                            return folder.ServerRelativeUrl;
                    }
                }
            }
            catch { }

            return string.Empty;
        }
        /// <summary>
        /// Creates each level of a folder path under a library's root folder. The root URL is
        /// removed from folderRelativeUrl and the rest is created one segment at a time. Example:
        /// root "/sites/a/Docs" and input "/sites/a/Docs/x/y" leave "/x/y", so x is created and
        /// then y inside it. If the root URL is blank, folderUrl stays empty.
        /// </summary>
        public void CreateNestedFolder(string library, string folderRelativeUrl)
        {
            string folderUrl = string.Empty;
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var list = web.Lists.GetByTitle(library);
                var folder = list.RootFolder;
                clientContext.Load(folder);
                clientContext.ExecuteQuery();
                if (folder != null)
                {
                    if (!string.IsNullOrWhiteSpace(folder.ServerRelativeUrl))
                    {
                        // Replace removes every occurrence of the root URL, not just a leading
                        // one, and is case-sensitive. A path written in different case keeps the
                        // prefix, whose segments are then created as folders too.
                        folderUrl = folderRelativeUrl.Replace(folder.ServerRelativeUrl, string.Empty);
                    }
                }

                CreateFolderInternal(web, list.RootFolder, folderUrl);
            }
        }
        /// <summary>
        /// Adds one folder per path segment, each in its own round trip, and returns the deepest
        /// folder. Empty segments from doubled or trailing slashes are dropped by
        /// RemoveEmptyEntries. A path with no segments at all makes folderUrlParts[0] throw
        /// IndexOutOfRangeException.
        /// </summary>
        private static Folder CreateFolderInternal(Web web, Folder parentFolder, string fullFolderUrl)
        {
            var folderUrlParts = fullFolderUrl.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var folderName = folderUrlParts[0];
            var curFolder = parentFolder.Folders.Add(folderName);
            web.Context.Load(curFolder);
            web.Context.ExecuteQuery();

            if (folderUrlParts.Length > 1)
            {
                // Joins the remaining segments for the recursive call: ["x","y","z"] gives "y/z".
                var folderUrl = string.Join("/", folderUrlParts, 1, folderUrlParts.Length - 1);
                return CreateFolderInternal(web, curFolder, folderUrl);
            }

            return curFolder;
        }
        /// <summary>
        /// Queues deletion of the file at serverRelativeUrl and sends it. A missing file makes
        /// ExecuteQuery throw.
        /// </summary>
        public void DeleteFile(string serverRelativeUrl)
        {
            using (var clientContext = InvokeCreateClientContext())
            {

                var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                file.DeleteObject();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Can first replace the file's content from localFile, then checks the file in with the
        /// comment. UploadFile opens its own context and finishes before the check-in is queued
        /// here, so the new content is in place first. If checkInType is not recognised,
        /// StringToEnum is given MinorCheckIn as the fallback.
        /// </summary>
        public void CheckIn(string localFile, string serverRelativeUrl, string comment, string checkInType)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                if (!string.IsNullOrWhiteSpace(localFile))
                    UploadFile(localFile, serverRelativeUrl, true);
                var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                CheckinType checkIn = StringUtilities.StringToEnum(checkInType, CheckinType.MinorCheckIn);              
                file.CheckIn(comment, checkIn);
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Queues a check-out of the file and sends it in one round trip.
        /// </summary>
        public void CheckOut(string serverRelativeUrl)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                file.CheckOut();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Queues the discard of the current check-out and sends it in one round trip.
        /// </summary>
        public void UndoCheckOut(string serverRelativeUrl)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                file.UndoCheckOut();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Passes newUrl to CopyTo unchanged, together with the overwrite flag, and sends the copy
        /// in one round trip.
        /// </summary>
        public void Copy(string serverRelativeUrl, string newUrl, bool overwrite)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                file.CopyTo(newUrl, overwrite);
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// moveOpertations names a MoveOperations member, and None is the fallback given to
        /// StringToEnum.
        /// </summary>
        public void Move(string serverRelativeUrl, string newUrl, string moveOpertations)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var file = clientContext.Web.GetFileByServerRelativeUrl(serverRelativeUrl);
                MoveOperations moveOptions = StringUtilities.StringToEnum( moveOpertations, MoveOperations.None);
                file.MoveTo(newUrl, moveOptions);
                clientContext.ExecuteQuery();
            }
        }

        /// <summary>
        /// Returns the list's folders as a DataSet built the same way as in GetListItems.
        /// CreateAllFoldersQuery loads them in a single request with no paging loop, and the result
        /// is null when the list has no folders.
        /// </summary>
        public DataSet GetFolders(string title, bool preserveColumnNames)
        {
            DataSet dataSet = null;
            Web oWebsite;
            List oList;
            CamlQuery camlQuery;
            ListItemCollection collListItem;

            using (var clientContext = InvokeCreateClientContext())
            {
                oWebsite = clientContext.Web;
                oList = oWebsite.Lists.GetByTitle(title);
                camlQuery = CamlQuery.CreateAllFoldersQuery();
                collListItem = oList.GetItems(camlQuery);
                clientContext.Load(oList);
                clientContext.Load(collListItem);

                clientContext.ExecuteQuery();

                if (collListItem.Count > 0)
                {
                    string[] columns = collListItem[0].FieldValues.Keys.Select(x=> ReplaceColumnName(x, preserveColumnNames)).ToArray();
                    columns.Uniquify();
                    dataSet = new DataSet(columns);

                    foreach(ListItem listItem in collListItem)
                    {
                        dataSet.Rows.Add(dataSet.CreateRow(GetFieldValues(listItem).Cast<object>().ToArray()));
                    }
                }          
            }
            return dataSet;
        }
        /// <summary>
        /// Creates a folder named folderName as a list item whose UnderlyingObjectType is Folder.
        /// An empty folderUrl leaves FolderUrl unset, so the folder is created at the list's root.
        /// </summary>
        public void CreateFolder(string title, string folderUrl, string folderName)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                List oList = oWebsite.Lists.GetByTitle(title);

                ListItemCreationInformation itemCreateInfo = new ListItemCreationInformation();
                itemCreateInfo.UnderlyingObjectType = FileSystemObjectType.Folder;
                if (!string.IsNullOrEmpty(folderUrl))
                    itemCreateInfo.FolderUrl = folderUrl;

                itemCreateInfo.LeafName = folderName;
                ListItem oListItem = oList.AddItem(itemCreateInfo);
                oListItem.Update();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Deletes the folder at serverRelativeUrl in one round trip. A missing folder makes
        /// ExecuteQuery throw.
        /// </summary>
        public void DeleteFolder(string serverRelativeUrl)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                Folder folder = oWebsite.GetFolderByServerRelativeUrl(serverRelativeUrl);
                folder.DeleteObject();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Renames a folder by writing FileLeafRef on its list item. The folder is looked up by
        /// folderName inside parentFolderUrl, or inside the list's root folder when parentFolderUrl
        /// is empty. All lookups and the rename go in one round trip.
        /// </summary>
        public void RenameFolder(string title, string folderName, string newName, string parentFolderUrl)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                List oList = oWebsite.Lists.GetByTitle(title);
                Folder parentFolder = string.IsNullOrEmpty(parentFolderUrl) ? oList.RootFolder : oWebsite.GetFolderByServerRelativeUrl(parentFolderUrl);
                Folder folder = parentFolder.Folders.GetByUrl(folderName);
                ListItem folderItem = folder.ListItemAllFields;
                folderItem["FileLeafRef"] = newName;
                folderItem.Update();
                clientContext.ExecuteQuery();
            }
        }

        #endregion

        #region ISharePointAttachment methods

        public List<Datasets.AttachmentDataset> GetAttachments(string listName, string itemId)
        {
            List<Datasets.AttachmentDataset> attachments = new List<Datasets.AttachmentDataset>();
            using (var clientContext = InvokeCreateClientContext())
            {
                Web oWebsite = clientContext.Web;
                Uri originalUrl;
                // SiteURL must be absolute. If TryCreate fails, originalUrl stays null and the
                // next line throws NullReferenceException.
                Uri.TryCreate(_sharePointServer.SiteURL, UriKind.Absolute, out originalUrl);
                var baseUrl = originalUrl.AbsolutePath.TrimEnd(new[] { '/' });

                var folderUrl = string.Format("{0}/Lists/{1}/Attachments/{2}", baseUrl, listName, itemId);
                var folder = oWebsite.GetFolderByServerRelativeUrl(folderUrl);
                clientContext.Load(folder.Files);
                clientContext.ExecuteQuery();
                foreach (var file in folder.Files)
                {
                    var attachment = new Datasets.AttachmentDataset();
                    attachment.Name = file.Name;
                    attachment.ServerRelativeUrl = file.ServerRelativeUrl;
                    attachment.Created = file.TimeCreated.ToString();
                    attachment.Modified = file.TimeLastModified.ToString();

                    attachments.Add(attachment);
                }
            }
            return attachments;
        }

        /// <summary>
        /// Adds a local file as an attachment on the item, named with only the file-name part of
        /// the path. The whole file is read into memory before the request.
        /// </summary>
        public void AddAttachment(string fileName, string listName, string itemId, bool overwrite)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var oList = clientContext.Web.Lists.GetByTitle(listName);
                var item = oList.GetItemById(itemId);

                var attInfo = new AttachmentCreationInformation();
                attInfo.FileName = Path.GetFileName(fileName);
                attInfo.ContentStream = new MemoryStream(System.IO.File.ReadAllBytes(fileName));
                Attachment att = item.AttachmentFiles.Add(attInfo);

                //access the properties
                clientContext.Load(att);
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Builds the attachment URL the same way as GetAttachments, appends fileName, and deletes
        /// that file.
        /// </summary>
        public void DeleteAttachment(string fileName, string listName, string itemId)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                Uri originalUrl;
                Uri.TryCreate(_sharePointServer.SiteURL, UriKind.Absolute, out originalUrl);
                var baseUrl = originalUrl.AbsolutePath.TrimEnd(new[] { '/' });

                var relativeAttUrl = string.Format("{0}/Lists/{1}/Attachments/{2}/{3}", baseUrl, listName, itemId, fileName);

                var file = clientContext.Web.GetFileByServerRelativeUrl(relativeAttUrl);
                file.DeleteObject();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Downloads one attachment to a local file. It uses the same URL rule as GetAttachments
        /// and the same choice between streaming and OpenBinaryDirect as DownloadFile.
        /// </summary>
        public void DownloadAttachment(string fileName, string remotefileName, string listName, string itemId)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                Uri originalUrl;
                Uri.TryCreate(_sharePointServer.SiteURL, UriKind.Absolute, out originalUrl);
                var baseUrl = originalUrl.AbsolutePath.TrimEnd(new[] { '/' });

                var attachmentUrl = string.Format("{0}/Lists/{1}/Attachments/{2}/{3}", baseUrl, listName, itemId, remotefileName);

                if (_sharePointServer.Version == Actions.ServerType.SharePointOnline && (!(_sharePointServer.SPOAuthMode != Actions.SharePointOnlineAuthMode.AADAppOnly && _sharePointServer.SPOAuthMode != Actions.SharePointOnlineAuthMode.SPAppOnly) || _sharePointServer.SPOAuthMode == Actions.SharePointOnlineAuthMode.AADDelegated))
                {
                    var file = clientContext.Web.GetFileByServerRelativeUrl(attachmentUrl);
                    clientContext.Load(file);
                    clientContext.ExecuteQuery();
                    var clientResult = file.OpenBinaryStream();
                    clientContext.Load(file);
                    clientContext.ExecuteQuery();

                    using (var fileStream = new FileStream(fileName, FileMode.Create))
                    {
                        CopyStream(clientResult.Value, fileStream);
                    }
                }
                else
                {
                    using (var fileInfo = SP.File.OpenBinaryDirect(clientContext, attachmentUrl))
                    using (var fileStream = new FileStream(fileName, FileMode.Create))
                    {
                        CopyStream(fileInfo.Stream, fileStream);
                    }
                }

            }
        }


        #endregion

        #region ISharepoint site methods

        /// <summary>
        /// Returns the direct subsites of the configured site, not the site itself or deeper
        /// levels. Web and Web.Webs load in one batch, and each subsite's default properties are
        /// copied as strings.
        /// </summary>
        public List<SiteConstruct> GetSites()
        {
            var sites = new List<SiteConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;

                clientContext.Load(webs);
                clientContext.Load(webs.Webs);
                clientContext.ExecuteQuery();

                foreach (var oSubSite in webs.Webs)
                {
                    var site = new SiteConstruct();
                    site.Title = oSubSite.Title;
                    site.Description = oSubSite.Description;
                    site.Language = oSubSite.Language.ToString();
                    site.Url = oSubSite.ServerRelativeUrl;
                    site.Created = oSubSite.Created.ToString();
                    site.Id = oSubSite.Id.ToString();

                    sites.Add(site);
                }

            }
            return sites;
        }
        /// <summary>
        /// Creates a subsite under the configured site and returns the values the server reports
        /// after creation. site.Url is the new web's URL under the parent, and Language is a
        /// Languages member name that GetLanguage turns into its numeric value.
        /// </summary>
        public SiteConstruct CreateSite(SiteConstruct site)
        {
            var siteResult = new SiteConstruct();
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;

                WebCreationInformation creationInformation = new WebCreationInformation();
                creationInformation.Description = site.Description;
                creationInformation.Language = GetLanguage(site.Language);
                creationInformation.Title = site.Title;
                creationInformation.Url = site.Url;
                creationInformation.UseSamePermissionsAsParentSite = site.UseSamePermissionsAsParentSite;
                creationInformation.WebTemplate = site.WebTemplate;

                var subWeb = webs.Webs.Add(creationInformation);
                clientContext.Load(subWeb);
                clientContext.ExecuteQuery();

                siteResult.Title = subWeb.Title;
                siteResult.Description = subWeb.Description;
                siteResult.Language = subWeb.Language.ToString();
                siteResult.Url = subWeb.ServerRelativeUrl;
                siteResult.Created = subWeb.Created.ToString();
                siteResult.Id = subWeb.Id.ToString();
            }
            return siteResult;
        }
        /// <summary>
        /// Maps a Languages member name to its int value and falls back to English when parsing
        /// throws, including for null or unknown names. Enum.Parse is case-sensitive here and also
        /// accepts numeric text, so "42" returns 42 whether or not any member has that value.
        /// </summary>
        private int GetLanguage(string language)
        {
            int lang = (int)Actions.Languages.English;
            try
            {
                var languageObj = (Actions.Languages)Enum.Parse(typeof(Actions.Languages), language);
                lang = (int)languageObj;
            }
            catch
            {
            }

            return lang;
        }
        public void DeleteSite(string url)
        {
            url = ConstructAbsoluteUrl(url);
            using (var clientContext = InvokeCreateClientContext(false, url))
            {
                var site = clientContext.Web;
                site.DeleteObject();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Opens a context on the target web and changes only the Title and Description that are
        /// non-empty.
        /// </summary>
        public void UpdateSite(SiteConstruct site)
        {
            string absoluteUrl = ConstructAbsoluteUrl(site.Url);

            using (var clientContext = InvokeCreateClientContext(false, absoluteUrl))
            {
                var subSite = clientContext.Web;
                if (!string.IsNullOrEmpty(site.Title))
                    subSite.Title = site.Title;
                if (!string.IsNullOrEmpty(site.Description))
                    subSite.Description = site.Description;
                subSite.Update();
                clientContext.ExecuteQuery();
            }
        }

        #endregion

        #region ISharepoint template methods

        /// <summary>
        /// Lists the web templates available on the site collection's root web for the English
        /// language id, cross-language templates included, as "Title : Name" strings. The Name part
        /// is the value CreateSite expects in WebTemplate.
        /// </summary>
        public List<string> GetSiteTemplates()
        {
            var templates = new List<string>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var site = clientContext.Site;
                clientContext.Load(site.RootWeb);
                var rootWeb = site.RootWeb;
                var templateCol = rootWeb.GetAvailableWebTemplates((uint)Actions.Languages.English, true);
                clientContext.Load(templateCol);          
                clientContext.ExecuteQuery();

                foreach (var template in templateCol)
                {
                    templates.Add(string.Format("{0} : {1}", template.Title, template.Name));
                }
            }
            return templates;
        }

        /// <summary>
        /// Runs the same query as GetSiteTemplates but returns ItemConstruct entries that also
        /// carry each template's description.
        /// </summary>
        public List<ItemConstruct> GetSiteTemplateConstruct()
        {
            var templates = new List<ItemConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var site = clientContext.Site;
                clientContext.Load(site.RootWeb);
                var rootWeb = site.RootWeb;
                var templateCol = rootWeb.GetAvailableWebTemplates((uint)Actions.Languages.English, true);
                clientContext.Load(templateCol);              
                clientContext.ExecuteQuery();

                foreach (var template in templateCol)
                {
                    var construct = new ItemConstruct();
                    construct.Name = string.Format("{0} : {1}", template.Title, template.Name);
                    construct.Description = template.Description;
                    templates.Add(construct);
                }
            }
            return templates;
        }

        #endregion

        #region ISharepoint search methods

        /// <summary>
        /// Runs a keyword search and maps each row of the first result table to a
        /// SearchResultConstruct with seven properties as strings. Missing or null properties
        /// become empty strings.
        /// </summary>
        public List<SearchResultConstruct> Search(SearchConstruct search)
        {
            var searchList = new List<SearchResultConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var keywordQuery = new KeywordQuery(clientContext);
                keywordQuery.QueryText = search.Query;
                keywordQuery.RowLimit = search.RowLimit;
                keywordQuery.TrimDuplicates = search.TrimDuplicates;
                var searchExecutor = new SearchExecutor(clientContext);
                // SearchExecutor.ExecuteQuery only queues the search. The following
                // clientContext.ExecuteQuery fills resultTables.Value.
                var resultTables = searchExecutor.ExecuteQuery(keywordQuery);

                clientContext.ExecuteQuery();

                if (resultTables != null && resultTables.Value != null && resultTables.Value.Count > 0)
                {
                    //get result rows from the results
                    foreach (System.Collections.Generic.IDictionary<string, object> resultRow in resultTables.Value[0].ResultRows)
                    {
                        var searchResult = new SearchResultConstruct();
                        searchResult.Author = GetSearchValue("Author", resultRow);
                        searchResult.IsDocument = GetSearchValue("IsDocument", resultRow);
                        searchResult.Path = GetSearchValue("Path", resultRow);
                        searchResult.SiteName = GetSearchValue("SiteName", resultRow);
                        searchResult.Size = GetSearchValue("Size", resultRow);
                        searchResult.Title = GetSearchValue("Title", resultRow);
                        searchResult.Write = GetSearchValue("Write", resultRow);

                        searchList.Add(searchResult);
                    }
                }
            }
            return searchList;
        }
        /// <summary>
        /// Returns the row's value for key as text, or an empty string when the key is absent or
        /// its value is null.
        /// </summary>
        private static string GetSearchValue(string key, System.Collections.Generic.IDictionary<string, object> resultRow)
        {
            object val = null;
            if (resultRow.TryGetValue(key, out val))
            {
                if (val != null)
                {
                    return val.ToString();
                }
            }
            return string.Empty;
        }

        #endregion

        #region ISharepoint group methods

        /// <summary>
        /// Returns every group in Web.SiteGroups, with the numeric id turned into text.
        /// </summary>
        public List<GroupConstruct> GetGroups()
        {
            var grList = new List<GroupConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;
                var groups = webs.SiteGroups;
                clientContext.Load(groups);
                clientContext.ExecuteQuery();

                foreach (var group in groups)
                {
                    var gr = new GroupConstruct();
                    gr.Description = group.Description;
                    gr.Id = group.Id.ToString();
                    gr.OwnerTitle = group.OwnerTitle;
                    gr.Title = group.Title;

                    grList.Add(gr);
                }
            }
            return grList;
        }
        /// <summary>
        /// Lists the users of the group with that id. An unknown id makes ExecuteQuery throw.
        /// </summary>
        public List<UserConstruct> GetUsers(int goupId)
        {
            var userList = new List<UserConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;
                var groups = webs.SiteGroups;
                var group = groups.GetById(goupId);
                var users = group.Users;
                clientContext.Load(users);
                clientContext.ExecuteQuery();
                foreach (var user in users)
                {
                    var grUser = new UserConstruct();
                    grUser.Title = user.Title;
                    grUser.Email = user.Email;
                    grUser.Id = user.Id.ToString();
                    grUser.LoginName = user.LoginName;

                    userList.Add(grUser);

                }
            }

            return userList;
        }
        /// <summary>
        /// Creates a site group and, in the same batch, grants it the role definition named
        /// RoleType on the web. The role assignment refers to the group before the server has
        /// created it; this works because the queued actions run in order within one ExecuteQuery.
        /// An unknown RoleType makes ExecuteQuery throw.
        /// </summary>
        public void CreateGroup(GroupConstruct group)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var groupCreationInfo = new GroupCreationInformation();
                groupCreationInfo.Title = group.Title;
                if (!string.IsNullOrEmpty(group.Description))
                    groupCreationInfo.Description = group.Description;

                var createdGroup = web.SiteGroups.Add(groupCreationInfo);

                var roleDefinitionBindingCollection = new RoleDefinitionBindingCollection(clientContext);
                var roleDefinition = web.RoleDefinitions.GetByName(group.RoleType);
                roleDefinitionBindingCollection.Add(roleDefinition);

                web.RoleAssignments.Add(createdGroup, roleDefinitionBindingCollection);

                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Looks up the group by id and removes it in one round trip.
        /// </summary>
        public void DeleteGroup(int groupId)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var siteGroups = clientContext.Web.SiteGroups;
                var group = siteGroups.GetById(groupId);

                clientContext.Web.SiteGroups.Remove(group);

                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Changes only the non-empty Title and Description of the group with groupId.
        /// </summary>
        public void UpdateGroup(int groupId, GroupConstruct group)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var siteGroups = clientContext.Web.SiteGroups;
                var siteGroup = siteGroups.GetById(groupId);
                if (!string.IsNullOrEmpty(group.Title))
                    siteGroup.Title = group.Title;
                if (!string.IsNullOrEmpty(group.Description))
                    siteGroup.Description = group.Description;
                siteGroup.Update();

                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Queues the addition of a user built from login name, email and title to the group, and
        /// sends it. The login name is what identifies the user to the server.
        /// </summary>
        public void AddUserToGroup(int groupId, UserConstruct user)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var siteGroups = clientContext.Web.SiteGroups;
                var siteGroup = siteGroups.GetById(groupId);

                var userCreationInfo = new UserCreationInformation();
                userCreationInfo.Email = user.Email;
                userCreationInfo.LoginName = user.LoginName;
                userCreationInfo.Title = user.Title;

                // Add User to the group
                siteGroup.Users.Add(userCreationInfo);

                clientContext.ExecuteQuery();

            }
        }
        /// <summary>
        /// Finds the user by the first non-empty value among LoginName, Email and Id, in that
        /// order. When all three are empty, nothing is queued and ExecuteQuery sends an empty
        /// batch. A non-numeric Id makes Convert.ToInt32 throw FormatException before any request
        /// is sent.
        /// </summary>
        public void RemoveUserFromGroup(int groupId, UserConstruct user)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var siteGroups = clientContext.Web.SiteGroups;
                var siteGroup = siteGroups.GetById(groupId);
                if (!string.IsNullOrEmpty(user.LoginName))
                {
                    var groupUser = siteGroup.Users.GetByLoginName(user.LoginName);
                    siteGroup.Users.Remove(groupUser);
                }
                else if (!string.IsNullOrEmpty(user.Email))
                {
                    var groupUser = siteGroup.Users.GetByEmail(user.Email);
                    siteGroup.Users.Remove(groupUser);
                }
                else if (!string.IsNullOrEmpty(user.Id))
                {
                    var groupUser = siteGroup.Users.GetById(Convert.ToInt32(user.Id));
                    siteGroup.Users.Remove(groupUser);
                }

                clientContext.ExecuteQuery();

            }
        }

        #endregion

        #region ISharepoint role methods

        /// <summary>
        /// Lists the web's role definitions with name, description, order and the RoleTypeKind
        /// name.
        /// </summary>
        public List<RoleConstruct> GetRoles()
        {
            var roleList = new List<RoleConstruct>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;
                var roles = webs.RoleDefinitions;
                clientContext.Load(roles);
                clientContext.ExecuteQuery();

                foreach (var role in roles)
                {
                    var rl = new RoleConstruct();
                    rl.Name = role.Name;
                    rl.Description = role.Description;
                    rl.Order = role.Order;
                    rl.RoleType = role.RoleTypeKind.ToString();

                    roleList.Add(rl);
                }
            }

            return roleList;
        }
        /// <summary>
        /// Creates a role definition whose permissions come from a comma list of PermissionKind
        /// names. Each name is trimmed and passed to StringToEnum with ViewListItems as the
        /// fallback, and Has guards Set so a repeated name is set only once. Permissions must be
        /// non-null because Split is called on it directly. Example: "ViewListItems, AddListItems"
        /// sets both kinds.
        /// </summary>
        public void CreateRole(RoleConstruct role)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var basePermission = new BasePermissions();
                var permissions = role.Permissions.Split(',');
                foreach(var permission in permissions)
                {
                    var perm = StringUtilities.StringToEnum(permission.Trim(), PermissionKind.ViewListItems);
                    if (!basePermission.Has(perm))
                        basePermission.Set(perm);
                }

                var roleDefinitionInfo = new RoleDefinitionCreationInformation();
                roleDefinitionInfo.BasePermissions = basePermission;
                roleDefinitionInfo.Description = role.Description;
                roleDefinitionInfo.Name = role.Name;
                roleDefinitionInfo.Order = role.Order;
               

                web.RoleDefinitions.Add(roleDefinitionInfo);
                clientContext.ExecuteQuery();
            }
        }
        public void DeleteRole(string roleName)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var roleDef = web.RoleDefinitions.GetByName(roleName);
                roleDef.DeleteObject();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Finds the role by its current name and changes only what is given: a non-empty name or
        /// description, an Order above 0, and a non-empty permission list.
        /// </summary>
        public void UpdateRole(string roleName, RoleConstruct role)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var roleDef = web.RoleDefinitions.GetByName(roleName);
                if (!string.IsNullOrEmpty(role.Name))
                    roleDef.Name = role.Name;
                if (!string.IsNullOrEmpty(role.Description))
                    roleDef.Description = role.Description;
                if (role.Order > 0)
                    roleDef.Order = role.Order;
                if (!string.IsNullOrEmpty(role.Permissions))
                {
                    // A new BasePermissions is built, so permissions missing from the list are
                    // removed from the role, not kept.
                    var basePermission = new BasePermissions();
                    var permissions = role.Permissions.Split(',');
                    foreach (var permission in permissions)
                    {
                        var perm = StringUtilities.StringToEnum(permission.Trim(), PermissionKind.ViewListItems);
                        if (!basePermission.Has(perm))
                            basePermission.Set(perm);
                    }
                    roleDef.BasePermissions = basePermission;
                }


                roleDef.Update();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Grants the named role definition to a user or a group on the site, a list or a list
        /// item, as chosen by AddTo. LoginName takes precedence over GroupId, and EnsureUser
        /// resolves the login to a web user. When BreakRoleInheritance is set, it is queued before
        /// the assignment in the same batch, so the grant lands on the object's own permissions. If
        /// AddTo matches none of the three cases, only the role lookup is sent.
        /// </summary>
        public void AddPermission(PermissionConstruct permissionConstruct)
        {

            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var roleDef = web.RoleDefinitions.GetByName(permissionConstruct.RoleName);
                var roleBindCollection = new RoleDefinitionBindingCollection(clientContext);
                roleBindCollection.Add(roleDef);

                if (permissionConstruct.AddTo == Actions.PermissionObject.Site)
                {
                    if (permissionConstruct.BreakRoleInheritance)
                        web.BreakRoleInheritance(permissionConstruct.CopyRoleAssignments, permissionConstruct.ClearSubscopes);

                    if (!string.IsNullOrEmpty(permissionConstruct.LoginName))
                    {
                        var user = web.EnsureUser(permissionConstruct.LoginName);
                        web.RoleAssignments.Add(user, roleBindCollection);
                    }
                    else
                    {
                        var group = web.SiteGroups.GetById(permissionConstruct.GroupId);
                        web.RoleAssignments.Add(group, roleBindCollection);
                    }
                }
                else if (permissionConstruct.AddTo == Actions.PermissionObject.List)
                {
                    var list = web.Lists.GetByTitle(permissionConstruct.ListTitle);
                    if (permissionConstruct.BreakRoleInheritance)
                        list.BreakRoleInheritance(permissionConstruct.CopyRoleAssignments, permissionConstruct.ClearSubscopes);

                    if (!string.IsNullOrEmpty(permissionConstruct.LoginName))
                    {
                        var user = web.EnsureUser(permissionConstruct.LoginName);
                        list.RoleAssignments.Add(user, roleBindCollection);
                    }
                    else
                    {
                        var group = web.SiteGroups.GetById(permissionConstruct.GroupId);
                        list.RoleAssignments.Add(group, roleBindCollection);
                    }
                }
                else if (permissionConstruct.AddTo == Actions.PermissionObject.ListItem)
                {
                    var list = web.Lists.GetByTitle(permissionConstruct.ListTitle);
                    var item = list.GetItemById(permissionConstruct.ListItemId);
                    if (permissionConstruct.BreakRoleInheritance)
                        item.BreakRoleInheritance(permissionConstruct.CopyRoleAssignments, permissionConstruct.ClearSubscopes);

                    if (!string.IsNullOrEmpty(permissionConstruct.LoginName))
                    {
                        var user = web.EnsureUser(permissionConstruct.LoginName);
                        item.RoleAssignments.Add(user, roleBindCollection);
                    }
                    else
                    {
                        var group = web.SiteGroups.GetById(permissionConstruct.GroupId);
                        item.RoleAssignments.Add(group, roleBindCollection);
                    }
                }

                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Deletes a principal's whole role assignment, with every role it holds, on the site, a
        /// list or a list item. The principal is found the same way as in AddPermission. AddTo must
        /// be one of the three cases; otherwise roleAssignment stays null and DeleteObject throws
        /// NullReferenceException.
        /// </summary>
        public void RemovePermission(PermissionConstruct permissionConstruct)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;

                RoleAssignment roleAssignment = null;

                if (permissionConstruct.AddTo == Actions.PermissionObject.Site)
                {
                    if (!string.IsNullOrEmpty(permissionConstruct.LoginName))
                    {
                        var user = web.EnsureUser(permissionConstruct.LoginName);
                        roleAssignment = web.RoleAssignments.GetByPrincipal(user);
                    }
                    else
                    {
                        var group = web.SiteGroups.GetById(permissionConstruct.GroupId);
                        roleAssignment = web.RoleAssignments.GetByPrincipal(group);
                    }
                }
                else if (permissionConstruct.AddTo == Actions.PermissionObject.List)
                {
                    var list = web.Lists.GetByTitle(permissionConstruct.ListTitle);
                    if (!string.IsNullOrEmpty(permissionConstruct.LoginName))
                    {
                        var user = web.EnsureUser(permissionConstruct.LoginName);
                        roleAssignment = list.RoleAssignments.GetByPrincipal(user);
                    }
                    else
                    {
                        var group = web.SiteGroups.GetById(permissionConstruct.GroupId);
                        roleAssignment = list.RoleAssignments.GetByPrincipal(group);
                    }
                }
                else if (permissionConstruct.AddTo == Actions.PermissionObject.ListItem)
                {
                    var list = web.Lists.GetByTitle(permissionConstruct.ListTitle);
                    var item = list.GetItemById(permissionConstruct.ListItemId);
                    if (!string.IsNullOrEmpty(permissionConstruct.LoginName))
                    {
                        var user = web.EnsureUser(permissionConstruct.LoginName);
                        roleAssignment = item.RoleAssignments.GetByPrincipal(user);
                    }
                    else
                    {
                        var group = web.SiteGroups.GetById(permissionConstruct.GroupId);
                        roleAssignment = item.RoleAssignments.GetByPrincipal(group);
                    }
                }

                roleAssignment.DeleteObject();
                clientContext.ExecuteQuery();
            }
        }
        #endregion

        #region view methods

        /// <summary>
        /// Returns the list's views. After the views load, each view's field names are fetched in a
        /// further round trip, so a list with n views costs n+1 requests; 4 views mean 5
        /// ExecuteQuery calls.
        /// </summary>
        public List<Datasets.ViewDataset> GetViews(string listTitle)
        {
            var viewList = new List<Datasets.ViewDataset>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;
                var lists = webs.Lists.GetByTitle(listTitle);
                var views = lists.Views;
                clientContext.Load(views);
                clientContext.ExecuteQuery();
                foreach (var view in views)
                {
                    var vw = new Datasets.ViewDataset();
                    vw.Title = view.Title;
                    vw.ID = view.Id.ToString();
                    vw.IsDefaultView = view.DefaultView;
                    // RowLimit is a uint on the view and is cast to int here.
                    vw.RowLimit = (int)view.RowLimit;
                    vw.Scope = view.Scope.ToString();
                    vw.ViewQuery = view.ViewQuery;
                    vw.ViewType = view.ViewType.ToString();

                    var viewFields = view.ViewFields;
                    clientContext.Load(viewFields);
                    clientContext.ExecuteQuery();

                    if (viewFields != null && viewFields.Count > 0)
                    {
                        // Field internal names are joined with commas, the same format that
                        // UpdateView and AddView split on.
                        vw.ViewFields = string.Join(",", viewFields.ToList());
                    }

                    viewList.Add(vw);
                }
            }

            return viewList;
        }
        /// <summary>
        /// Looks up the view by title and deletes it. The Load and DeleteObject go out together in
        /// one ExecuteQuery.
        /// </summary>
        public void DeleteView(string listTitle, string viewTitle)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;
                var list = webs.Lists.GetByTitle(listTitle);
                var views = list.Views;
                var view = views.GetByTitle(viewTitle);
                clientContext.Load(view);
                view.DeleteObject();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Changes only the parts of the view that are given. A non-blank ViewFields replaces the
        /// whole field list in the order given; names are split on commas and not trimmed.
        /// IsDefaultView has three states: DoesNotMatter leaves the view as it is, Yes sets it
        /// true, and any other value sets it false.
        /// </summary>
        public void UpdateView(string listTitle, string viewTitle, Constructs.UpdateViewConstruct viewConstruct)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;
                var list = webs.Lists.GetByTitle(listTitle);
                var views = list.Views;
                var view = views.GetByTitle(viewTitle);

                if (!string.IsNullOrWhiteSpace(viewConstruct.Title))
                    view.Title = viewConstruct.Title;
                if (!string.IsNullOrWhiteSpace(viewConstruct.Query))
                    view.ViewQuery = viewConstruct.Query;
                if (viewConstruct.RowLimit > 0)               
                    view.RowLimit = (uint)viewConstruct.RowLimit;
                if (!string.IsNullOrWhiteSpace(viewConstruct.ViewFields))
                {
                    view.ViewFields.RemoveAll();
                    foreach (var col in viewConstruct.ViewFields.Split(','))
                       view.ViewFields.Add(col);
                }
                if (viewConstruct.IsDefaultView != Actions.BoolFilter.DoesNotMatter)
                {
                    if (viewConstruct.IsDefaultView == Actions.BoolFilter.Yes)
                        view.DefaultView = true;
                    else
                        view.DefaultView = false;
                }

                view.Update();
                clientContext.ExecuteQuery();
            }
        }
        /// <summary>
        /// Adds an HTML view. ViewFields must be non-null because it is split directly, and each
        /// comma-separated name is used untrimmed. RowLimit is cast to uint without a range check,
        /// so -1 becomes 4294967295.
        /// </summary>
        public void AddView(string listTitle, Constructs.ViewConstruct viewConstruct)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var webs = clientContext.Web;
                var list = webs.Lists.GetByTitle(listTitle);
                var vciView = new ViewCreationInformation();
                vciView.Title = viewConstruct.Title;
                vciView.ViewTypeKind = ViewType.Html;
                vciView.RowLimit = (uint)viewConstruct.RowLimit;
                if (!string.IsNullOrWhiteSpace(viewConstruct.Query))
                    vciView.Query = viewConstruct.Query;
                vciView.ViewFields = viewConstruct.ViewFields.Split(',');
                vciView.SetAsDefaultView = viewConstruct.IsDefaultView;

                list.Views.Add(vciView);
                clientContext.Load(list.Views);
                clientContext.ExecuteQuery();
            }
        }
        #endregion

        #region ISharepoint workflow methods

        /// <summary>
        /// Collects both kinds of workflow for the site or for one list. Subscriptions from the
        /// workflow services manager are marked SharePoint2013, and workflow associations are
        /// marked SharePoint2010. Subscriptions come first in the result, then associations.
        /// </summary>
        public List<Datasets.WorkflowDataset> GetWorkflows(Actions.WorkflowType workflowType, string listTitle)
        {
            var workflowDsList = new List<Datasets.WorkflowDataset>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var wfServicesManager = new WorkflowServicesManager(clientContext, web);
                var subscriptionService = wfServicesManager.GetWorkflowSubscriptionService();
                SP.WorkflowServices.WorkflowSubscriptionCollection wfSubs = null;
                SP.Workflow.WorkflowAssociationCollection wfAssociations = null;
                if (workflowType == Actions.WorkflowType.Site)
                {
                    wfSubs = subscriptionService.EnumerateSubscriptions();
                    wfAssociations = web.WorkflowAssociations;
                }
                else
                {
                    SP.List cplist = web.Lists.GetByTitle(listTitle);
                    clientContext.Load(cplist);
                    // This extra round trip resolves cplist.Id, which is needed as a value to ask
                    // for the list's subscriptions.
                    clientContext.ExecuteQuery();
                    wfSubs = subscriptionService.EnumerateSubscriptionsByList(cplist.Id);
                    wfAssociations = cplist.WorkflowAssociations;
                }

                if (wfSubs != null)
                {
                    clientContext.Load(wfSubs);
                }
                if (wfAssociations != null)
                {
                    clientContext.Load(wfAssociations);
                }

                // Execute ClientQueries.
                clientContext.ExecuteQuery();

                foreach (var wfSub in wfSubs)
                {
                    var workflowDs = new Datasets.WorkflowDataset();
                    workflowDs.Name = wfSub.Name;
                    workflowDs.ID = wfSub.Id.ToString();
                    workflowDs.WorkflowType = workflowType.ToString();
                    workflowDs.PlatformType = Actions.WorkflowPlatformType.SharePoint2013.ToString();
                    workflowDsList.Add(workflowDs);
                }

                foreach (var wfAssociation in wfAssociations)
                {
                    var workflowDs = new Datasets.WorkflowDataset();
                    workflowDs.Name = wfAssociation.Name;
                    workflowDs.ID = wfAssociation.Id.ToString();
                    workflowDs.Description = wfAssociation.Description;
                    workflowDs.WorkflowType = workflowType.ToString();
                    workflowDs.PlatformType = Actions.WorkflowPlatformType.SharePoint2010.ToString();
                    workflowDsList.Add(workflowDs);
                }
            }

            return workflowDsList;
        }

        /// <summary>
        /// Returns workflow-services instances for the whole site, for one list item, or for one
        /// subscription given by workflowID, each with its subscription name added. Names are
        /// cached by subscription id, so each distinct subscription costs one extra round trip; 5
        /// instances from 2 subscriptions make 2 extra requests.
        /// </summary>
        public List<Datasets.WorkflowInstanceDataset> GetWorkflowInstances(Actions.WorkflowInstanceScope scope, string listTitle, int itemID, string workflowID)
        {
            var workflowInstanceDSList = new List<Datasets.WorkflowInstanceDataset>();
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var wfServicesManager = new WorkflowServicesManager(clientContext, web);
                var wfInstanceService = wfServicesManager.GetWorkflowInstanceService();
                SP.WorkflowServices.WorkflowInstanceCollection wfInstances = null;
                Dictionary<System.Guid, string> subscriptionNames;

                if (scope == Actions.WorkflowInstanceScope.Site)
                {
                    wfInstances = wfInstanceService.EnumerateInstancesForSite();
                }
                else if (scope == Actions.WorkflowInstanceScope.List)
                {
                    SP.List cplist = web.Lists.GetByTitle(listTitle);
                    clientContext.Load(cplist);
                    clientContext.ExecuteQuery();
                    // In the List scope, only the instances on item itemID of that list are
                    // requested.
                    wfInstances = wfInstanceService.EnumerateInstancesForListItem(cplist.Id, itemID);
                }
                else
                {
                    var subscriptionService = wfServicesManager.GetWorkflowSubscriptionService();
                    // workflowID must be Guid text; otherwise new Guid throws FormatException.
                    var subscription = subscriptionService.GetSubscription(new System.Guid(workflowID));
                    wfInstances  = wfInstanceService.Enumerate(subscription);
                }

                clientContext.Load(wfInstances);
                clientContext.ExecuteQuery();

                subscriptionNames = new Dictionary<Guid, string>();

                foreach (var wfInstance in wfInstances)
                {
                    var instanceDs = new Datasets.WorkflowInstanceDataset();
                    instanceDs.ID = wfInstance.Id.ToString();
                    instanceDs.Status = wfInstance.Status.ToString();
                    instanceDs.InstanceCreated = wfInstance.InstanceCreated.ToString();
                    instanceDs.LastUpdated = wfInstance.LastUpdated.ToString();

                    if (!subscriptionNames.ContainsKey(wfInstance.WorkflowSubscriptionId))
                    {
                        var subscriptionService = wfServicesManager.GetWorkflowSubscriptionService();
                        var subscription = subscriptionService.GetSubscription(wfInstance.WorkflowSubscriptionId);
                        clientContext.Load(subscription);
                        clientContext.ExecuteQuery();

                        subscriptionNames.Add(wfInstance.WorkflowSubscriptionId, subscription.Name);
                    }

                    instanceDs.WorkflowName = subscriptionNames[wfInstance.WorkflowSubscriptionId];

                    workflowInstanceDSList.Add(instanceDs);
                }
            }

            return workflowInstanceDSList;
        }

        /// <summary>
        /// Starts a workflow by name and returns the new instance id as text, or an empty string
        /// when nothing was started. It first looks for a workflow-services subscription with that
        /// name on the web. If one is found, it starts that subscription for the site, or for a
        /// list it looks the name up again among the list's subscriptions and starts the match on
        /// itemID. If none is found, it falls back to the interop service and a workflow
        /// association with that name: the site case starts it, and the list case throws once it
        /// has confirmed the association exists.
        /// </summary>
        public string StartWorkflow(Actions.WorkflowType workflowType, string workflowName, string listTitle, int itemID, IDictionary<string, object> workflowParameters)
        {
            ClientResult<System.Guid> clientResult = null;
            using (var clientContext = InvokeCreateClientContext())
            {
                var cWeb = clientContext.Web;
                var wfServicesManager = new WorkflowServicesManager(clientContext, cWeb);
                var wfInstanceService = wfServicesManager.GetWorkflowInstanceService();
                var wfSubService = wfServicesManager.GetWorkflowSubscriptionService();
                var wfSubs = wfSubService.EnumerateSubscriptions();
                // The name filter is part of the Load expression, so only subscriptions whose name
                // matches exactly come back.
                clientContext.Load(wfSubs, wfSubs => wfSubs.Where(wfSub => wfSub.Name == workflowName));
                clientContext.ExecuteQuery();

                WorkflowSubscription workflowSubscription = wfSubs.FirstOrDefault();
                if (workflowSubscription != null)
                {
                    if (workflowType == Actions.WorkflowType.Site)
                    {
                        // 2013 Exact name required
                        clientResult = wfInstanceService.StartWorkflow(workflowSubscription, workflowParameters);
                    }
                    else
                    {
                        SP.List cplist = cWeb.Lists.GetByTitle(listTitle);
                        clientContext.Load(cplist);
                        clientContext.ExecuteQuery();

                        var lwfSubs = wfSubService.EnumerateSubscriptionsByList(cplist.Id);
                        // The name is looked up again among the list's own subscriptions. If none
                        // matches there, clientResult stays null and the method returns an empty
                        // string.
                        clientContext.Load(lwfSubs, wfSubs => wfSubs.Where(wfSub => wfSub.Name == workflowName));
                        clientContext.ExecuteQuery();
                        workflowSubscription = lwfSubs.FirstOrDefault();

                        if (workflowSubscription != null)
                            clientResult = wfInstanceService.StartWorkflowOnListItem(workflowSubscription, itemID, workflowParameters);
                    }
                    // Sends the start call queued in either branch, which fills clientResult.
                    clientContext.ExecuteQuery();
                }
                else
                {
                    var interopService = wfServicesManager.GetWorkflowInteropService();
                    clientContext.Load(interopService);
                    clientContext.ExecuteQuery();

                    if (workflowType == Actions.WorkflowType.Site)
                    {
                        var wfAssociations = cWeb.WorkflowAssociations;
                        var wfAssociation = wfAssociations.GetByName(workflowName);
                        clientContext.Load(wfAssociation);
                        clientContext.ExecuteQuery();

                        // An association not found by name cannot have its Id read, and
                        // HasAssociationId reports that as false.
                        if (!HasAssociationId(wfAssociation))
                        {
                            throw new Exception("Workflow does not exist");
                        }

                        // 2010 Workflows
                        clientResult = interopService.StartWorkflow(wfAssociation.Name, default(System.Guid), System.Guid.Empty, System.Guid.Empty, workflowParameters);
                        clientContext.ExecuteQuery();
                    }
                    else
                    {
                        SP.List cplist = cWeb.Lists.GetByTitle(listTitle);
                        var listItem = cplist.GetItemById(itemID);
                        clientContext.Load(cplist);
                        clientContext.Load(listItem);
                        clientContext.ExecuteQuery();

                        System.Guid uniqueId = System.Guid.Empty;
                        if (listItem.FieldValues.ContainsKey("UniqueId"))
                        {
                            var uniqueIdObj = listItem.FieldValues["UniqueId"];
                            if (uniqueIdObj != null)
                                uniqueId = (System.Guid)uniqueIdObj;
                        }

                        var wfAssociations = cplist.WorkflowAssociations;
                        var wfAssociation = wfAssociations.GetByName(workflowName);
                        clientContext.Load(wfAssociation);
                        clientContext.ExecuteQuery();

                        if (!HasAssociationId(wfAssociation))
                        {
                            throw new Exception("Workflow does not exist");
                        }

                        throw new Exception("List workflows are not supported for SharePoint 2010 Workflow Platform");
                    }
                }
            }

            return (clientResult != null && clientResult.Value != null) ? clientResult.Value.ToString() : string.Empty;
        }
        /// <summary>
        /// Returns true when reading association.Id succeeds. It returns false when the object is
        /// null or the read throws, which is how a by-name lookup that found nothing shows up here.
        /// </summary>
        private bool HasAssociationId(SP.Workflow.WorkflowAssociation association)
        {
            bool ret = false;
            try
            {
                if (association != null)
                {
                    var val = association.Id;
                    ret = true;
                }
            }
            catch
            { }

            return ret;
        }

        /// <summary>
        /// Cancels an instance by id. It tries workflow services first and falls back to the
        /// interop service when the instance has no readable Id, so the same Guid can name either
        /// kind of workflow.
        /// </summary>
        public void CancelWorkflow(Guid instanceID)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var wfServicesManager = new WorkflowServicesManager(clientContext, web);
                var wfInstanceService = wfServicesManager.GetWorkflowInstanceService();

                var instance = wfInstanceService.GetInstance(instanceID);
                clientContext.Load(instance);
                clientContext.ExecuteQuery();

                if (HasInstanceId(instance))
                {
                    wfInstanceService.CancelWorkflow(instance);
                    clientContext.ExecuteQuery();
                }
                else
                {
                    var interopService = wfServicesManager.GetWorkflowInteropService();
                    clientContext.Load(interopService);
                    clientContext.ExecuteQuery();
                    interopService.CancelWorkflow(instanceID);
                    clientContext.ExecuteQuery();
                }
              
            }
        }

        /// <summary>
        /// Uses the same probe as HasAssociationId, applied to a workflow-services instance.
        /// </summary>
        private bool HasInstanceId(SP.WorkflowServices.WorkflowInstance wInstance)
        {
            bool ret = false;
            try
            {
                if(wInstance != null)
                {
                    var val = wInstance.Id;
                    ret = true;
                }
            }
            catch
            { }

            return ret;
        }

        /// <summary>
        /// Loads the workflow-services instance in one round trip and resumes it in a second.
        /// </summary>
        public void ResumeWorkflow(Guid instanceID)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var wfServicesManager = new WorkflowServicesManager(clientContext, web);
                var wfInstanceService = wfServicesManager.GetWorkflowInstanceService();

                var instance = wfInstanceService.GetInstance(instanceID);
                clientContext.Load(instance);
                clientContext.ExecuteQuery();

                if (instance != null)
                {
                    wfInstanceService.ResumeWorkflow(instance);
                    clientContext.ExecuteQuery();
                }
            }
        }
        /// <summary>
        /// Loads the workflow-services instance in one round trip and suspends it in a second.
        /// </summary>
        public void SuspendWorkflow(Guid instanceID)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var wfServicesManager = new WorkflowServicesManager(clientContext, web);
                var wfInstanceService = wfServicesManager.GetWorkflowInstanceService();

                var instance = wfInstanceService.GetInstance(instanceID);
                clientContext.Load(instance);
                clientContext.ExecuteQuery();

                if (instance != null)
                {
                    wfInstanceService.SuspendWorkflow(instance);
                    clientContext.ExecuteQuery();
                }
            }
        }
        /// <summary>
        /// Loads the workflow-services instance in one round trip and terminates it in a second.
        /// </summary>
        public void TerminateWorkflow(Guid instanceID)
        {
            using (var clientContext = InvokeCreateClientContext())
            {
                var web = clientContext.Web;
                var wfServicesManager = new WorkflowServicesManager(clientContext, web);
                var wfInstanceService = wfServicesManager.GetWorkflowInstanceService();

                var instance = wfInstanceService.GetInstance(instanceID);
                clientContext.Load(instance);
                clientContext.ExecuteQuery();

                if (instance != null)
                {
                    wfInstanceService.TerminateWorkflow(instance);
                    clientContext.ExecuteQuery();
                }
            }
        }

        #endregion

        #region private methods


        /// <summary>
        /// Decides whether a server certificate is accepted. A certificate with errors is accepted
        /// only when IgnoreServerCertificate is set, the sender is an HttpWebRequest, and its host
        /// equals SiteURL's host, ignoring case.
        /// </summary>
        private bool CertificateValidationCallBack(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // The handler is process-wide, so the certificate is ignored only for this server's host.
            var request = sender as HttpWebRequest;
            // new Uri throws on a relative SiteURL, so this check needs an absolute site address.
            if (_sharePointServer.IgnoreServerCertificate && request != null && request.RequestUri.Host.Equals(new Uri(_sharePointServer.SiteURL).Host, StringComparison.OrdinalIgnoreCase))
                return true;

            // If there are no errors, it is a valid certificate; in all other cases, reject it.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        /// <summary>
        /// Turns each field value of an item into display text, in FieldValues enumeration order.
        /// Null gives "". A lookup gives its LookupValue, or "" when that is empty. A lookup array
        /// or a string array is joined with ", ". Anything else uses ToString. Example: lookups
        /// "Red" and "Blue" give "Red, Blue".
        /// </summary>
        private static List<string> GetFieldValues(ListItem listItem)
        {
            var fieldValues = new List<string>();
            foreach (var fieldValue in listItem.FieldValues)
            {
                var cellValue = string.Empty;
                if (fieldValue.Value != null)
                {
                    if (fieldValue.Value is FieldLookupValue)
                    {
                        var lookupResult = fieldValue.Value as FieldLookupValue;
                        if (lookupResult != null && !string.IsNullOrEmpty(lookupResult.LookupValue))
                            cellValue = lookupResult.LookupValue;
                    }
                    else if (fieldValue.Value is FieldLookupValue[])
                    {
                        cellValue = string.Join(", ", (fieldValue.Value as FieldLookupValue[]).Select(x => x.LookupValue));
                    }
                    else if (fieldValue.Value is string[])
                    {
                        cellValue = string.Join(", ", fieldValue.Value as string[]);
                    }
                    else
                    {
                        cellValue = fieldValue.Value.ToString();
                    }
                }
                fieldValues.Add(cellValue);
            }
            return fieldValues;
        }
        /// <summary>
        /// Copies in 32 KB chunks until Read returns 0; the last Write has a count of 0 and writes
        /// nothing. Neither stream is flushed or closed here, because callers dispose them.
        /// </summary>
        private static void CopyStream(Stream source, Stream destination)
        {
            var buffer = new byte[32768];
            int read;

            do
            {
                read = source.Read(buffer, 0, buffer.Length);
                destination.Write(buffer, 0, read);
            }
            while (read != 0);
        }
        private string ConstructAbsoluteUrl(string relativeOrAbsoluteUrl)
        {
            // Check if siteUrl is absolute
            Uri absoluteUri;
            if (Uri.TryCreate(relativeOrAbsoluteUrl, UriKind.Absolute, out absoluteUri))
            {
                return relativeOrAbsoluteUrl;
            }
            else
                return _sharePointServer.SiteURL.TrimEnd(new[] { '/' }) + "/" + relativeOrAbsoluteUrl.Trim(new[] { '/' });

        }
        /// <summary>
        /// Makes column headers from internal field names. "_x0020_" is removed, "_x003a_" becomes
        /// ':', and unless preserveColumns is true every remaining underscore is removed too.
        /// Examples: "Last_x0020_Modified" gives "LastModified"; "Link_x003a_Title" gives
        /// "Link:Title"; "Content_Type" gives "ContentType", or stays "Content_Type" when names are
        /// preserved. Null and empty names are returned as they are.
        /// </summary>
        private string ReplaceColumnName(string column, bool preserveColumns)
        {
            if (string.IsNullOrEmpty(column))
            {
                return column;
            }
            var newCol = column.Replace("_x0020_", string.Empty).Replace("_x003a_", ":");
            return preserveColumns ? newCol : newCol.Replace("_", string.Empty);
        }

        /// <summary>
        /// Probes the site URL with a plain request and treats it as a SharePoint endpoint when the
        /// response carries a MicrosoftSharepointTeamServices header, ignoring case. Error
        /// responses such as 401 are checked as well, through the response on WebException, so an
        /// endpoint that refuses unauthenticated requests still passes. Connection failures and
        /// malformed URLs give false.
        /// </summary>
        private bool IsValidSPUrl(string siteUrl)
        {
            try
            {
                WebRequest request = WebRequest.Create(siteUrl);
                using (WebResponse response = request.GetResponse())
                {
                    return response.Headers.AllKeys.Contains("MicrosoftSharepointTeamServices", StringComparer.InvariantCultureIgnoreCase);
                }
            }
            catch (WebException webEx)
            {
                if (webEx.Response != null)
                {
                    // The error response is disposed after its headers have been read.
                    using (webEx.Response)
                        return webEx.Response.Headers.AllKeys.Contains("MicrosoftSharepointTeamServices", StringComparer.InvariantCultureIgnoreCase);
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds an authenticated ClientContext for url, or for SiteURL when url is null, after
        /// confirming that the endpoint looks like SharePoint. Online servers choose a sign-in
        /// route by SPOAuthMode; on-premises servers use AuthenticationMode. Proxy, client
        /// certificate and timeout are attached afterwards, and the caller owns and disposes the
        /// returned context. The method is virtual, so a subclass can supply contexts differently.
        /// </summary>
        protected virtual ClientContext InvokeCreateClientContext(bool saveSessionAuthenticated = false, string url = null)
        {
            var siteUrl = url ?? _sharePointServer.SiteURL;

            ClientContext clientContext = null;
            var authManager = new Authentication.AuthenticationManager();

            // Only with this flag set do the sign-in callbacks pass the acquired access token or
            // cookie container to _sharePointServer.Authenticate.
            if (saveSessionAuthenticated)
            {
                authManager.AuthenticatedViaAccessTokenHandler = (s) =>
                {
                    _sharePointServer.Authenticate(s);
                };
                authManager.AuthenticatedViaCookieContainerHandler = (s) =>
                {
                    _sharePointServer.Authenticate(s);
                };
            }

            // Registered before the endpoint probe, so the request made by IsValidSPUrl already
            // goes through the host-scoped certificate rule.
            ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(CertificateValidationCallBack);
            // Latest protocols for SSL/TLS
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;

            // An endpoint that fails the probe stops here with ConnectionFailed, before any
            // credentials are used.
            if (!IsValidSPUrl(siteUrl))
                throw new ActivityException(Actions.SharePointError.ConnectionFailed, AutoMate.Resources.Plugins.SharePoint.R.ErrorSharePointEndpointNotFound);

            // OnlineSP
            if (_sharePointServer.Version == Actions.ServerType.SharePointOnline)
            {
                if (_sharePointServer.SPOAuthMode == Actions.SharePointOnlineAuthMode.Default)
                {
                    // Default mode signs in with the stored user name and password.
                    clientContext = authManager.GetPasswordAuthenticatedContext(siteUrl, _sharePointServer.Username, _sharePointServer.Password);
                }
                else if (_sharePointServer.SPOAuthMode == Actions.SharePointOnlineAuthMode.SPAppOnly)
                {

                    // In this mode and the two AAD modes below, an authenticated session reuses
                    // the stored access token instead of signing in again; otherwise the
                    // credentials for that mode are used.
                    if (_sharePointServer.IsAuthenticatedSession)
                        clientContext = authManager.GetClientContextWithAccessToken(siteUrl, _sharePointServer.AccessToken);
                    else
                        clientContext = authManager.GetAppOnlyAuthenticatedContext(siteUrl, _sharePointServer.ClientId, _sharePointServer.ClientSecret, _sharePointServer.AzureEnvironment);

                }

                else if (_sharePointServer.SPOAuthMode == Actions.SharePointOnlineAuthMode.AADDelegated)
                {
                    if (_sharePointServer.IsAuthenticatedSession)
                        clientContext = authManager.GetClientContextWithAccessToken(siteUrl, _sharePointServer.AccessToken);
                    else
                        clientContext = authManager.GetAzureADDelegatedAuthenticatedClientContextMSAL(siteUrl, _sharePointServer.AADClientId, _sharePointServer.AADTenantId, _sharePointServer.AzureEnvironment, _sharePointServer.Proxy);
                }

                else if (_sharePointServer.SPOAuthMode == Actions.SharePointOnlineAuthMode.AADAppOnly)
                {

                    if (_sharePointServer.IsAuthenticatedSession)
                        clientContext = authManager.GetClientContextWithAccessToken(siteUrl, _sharePointServer.AccessToken);
                    else
                        clientContext = authManager.GetAzureADAppOnlyAuthenticatedClientContextMSAL(siteUrl, _sharePointServer.AADClientId, _sharePointServer.AADTenantId, _sharePointServer.AADCertificate, _sharePointServer.AADCertificatePassword, _sharePointServer.AzureEnvironment, _sharePointServer.Proxy);
                }
                else if (_sharePointServer.SPOAuthMode == Actions.SharePointOnlineAuthMode.Interactive)
                {
                    Uri originalUrl;
                    Uri.TryCreate(siteUrl, UriKind.Absolute, out originalUrl);
                    // Interactive sign-in needs an https site URL. An unparsable URL leaves
                    // originalUrl null and fails the same check.
                    if (originalUrl?.Scheme != Uri.UriSchemeHttps)
                        throw new ActivityException(Actions.SharePointError.ConnectionFailed, AutoMate.Resources.Plugins.SharePoint.R.ErrorSharePointInvalidUrl);

                    if (_sharePointServer.IsAuthenticatedSession)
                        clientContext = authManager.GetCookieContainerAuthenticatedContext(siteUrl, _sharePointServer.CookieContainer);
                    else
                        clientContext = authManager.GetInteractiveAuthenticatedContext(siteUrl, AutoMate.Resources.Plugins.SharePoint.R.ActionSharPoint, false, null);

                    // A null context here means the interactive sign-in produced none, and it is
                    // reported as an authentication cancel.
                    if (clientContext == null)
                        throw new ActivityException(Actions.SharePointError.ConnectionFailed, AutoMate.Resources.Plugins.SharePoint.R.ErrorSharePointAuthenticationCanceled);
                }

            }
            // Onpremise SP
            else
            {
                // AuthenticationMode is a string naming an ObjectModelAuthMode member, with
                // Default as the fallback. The user name, password and domain are passed along
                // with it.
                var authMode = StringUtilities.StringToEnum(_sharePointServer.AuthenticationMode, Actions.ObjectModelAuthMode.Default);
                clientContext = authManager.GetOnPremiseAuthenticatedContext(siteUrl, authMode, _sharePointServer.Username, _sharePointServer.Password, _sharePointServer.DomainName);
            }

            // The request hook is attached only when there is an HTTP proxy or a certificate path;
            // contexts without either send their requests unchanged.
            if (_sharePointServer.Proxy?.Type == Actions.ProxyType.Http || !string.IsNullOrEmpty(_sharePointServer.Certificate))
            {
                clientContext.ExecutingWebRequest += delegate(object sender, Microsoft.SharePoint.Client.WebRequestEventArgs e)
                {
                    // Runs before every request this context sends, so the proxy and certificate
                    // are applied per request and the certificate file is read from disk each
                    // time.
                    HttpWebRequest webRequest = e.WebRequestExecutor.WebRequest;
                    var proxy = _sharePointServer.Proxy;
                    if(proxy?.Type == Actions.ProxyType.Http)
                    {
                        var webProxy = new WebProxy(proxy.Server, proxy.Port);
                        // Proxy credentials are set only when both the user name and the password
                        // are non-empty; otherwise the proxy is used without credentials.
                        if (!string.IsNullOrEmpty(proxy.Username) && !string.IsNullOrEmpty(proxy.Password))
                        {
                            webProxy.Credentials = new NetworkCredential(proxy.Username, proxy.Password);
                        }

                        webRequest.Proxy = webProxy;
                    }
                   
                    if (!string.IsNullOrEmpty(_sharePointServer.Certificate))
                    {
                        X509Certificate cert = X509Certificate.CreateFromCertFile(_sharePointServer.Certificate);
                        webRequest.ClientCertificates.Add(cert);
                    }
                    
                };
            }

            if (_sharePointServer.Timeout > 0)
            {
                // Timeout is in seconds and RequestTimeout in milliseconds, so 30 becomes 30000. A
                // value of zero or less keeps the context's own default.
                clientContext.RequestTimeout = _sharePointServer.Timeout * 1000;
            }

            return clientContext;
        }


        #endregion


    }
}
