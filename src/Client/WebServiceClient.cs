using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Plugins.SharePoint.Core;
using AutoMate.Plugins.SharePoint.Datasets;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AutoMate.Utilities.v11.Filter;
using Microsoft.SharePoint.Client;
using nsoftware.InSP;
using AutoMate.Utilities.v11;
using Microsoft.SharePoint.Client.Search.Query;

namespace AutoMate.Plugins.SharePoint.Client
{
    /// <summary>
    /// Provides a wrapper to the SharePoint SOAP Web Services
    /// </summary>
    public partial class WebServiceClient : ISharePoint, ISharePointList, ISharePointFile, ISharePointSite,
        ISharePointGroup, ISharePointRole, ISharePointView, ISharePointWorkflow
    {
        private ServerConstruct sharePointServer;

        private string License = "YOUR_INSP_RUNTIME_LICENSE";

        private List<ListDataset> lists = new List<ListDataset>();

        private List<string> listTitles = new List<string>();

        private List<SiteConstruct> sites = new List<SiteConstruct>();

        private List<AttachmentDataset> attachments = new List<AttachmentDataset>();

        private List<FieldConstruct> fields = new List<FieldConstruct>();

        private List<ItemConstruct> items = new List<ItemConstruct>();

        private bool isListItems = false;

        /// <summary>
        /// Contains list of documents
        /// </summary>
        private AutoMate.Plugins.Types.DataSet documentsDataset =
            new AutoMate.Plugins.Types.DataSet(new string[] 
            { "FileName", "FileReference", "Created", "Modified", "Author", "CheckedOutBy", "SourceControlVersion" });

        /// <summary>
        /// Initializes a new instance of the WebServiceClient class
        /// </summary>
        /// <param name="sharePointServer">SharePoint 2010 Server connection info</param>
        public WebServiceClient(ServerConstruct sharePointServer)
        {
            this.sharePointServer = sharePointServer;
        }

        #region Generic Methods

        /// <summary>
        /// Validates that user is able to login into SharePoint
        /// </summary>
        public void ValidateSessionAuthentication()
        {
            // Listing the document library titles serves as the login check. Any authentication
            // failure surfaces as an exception from that call.
            this.GetListTitles(true);
        }

        #endregion

        #region List Operations

        /// <summary>
        /// Gets all lists
        /// </summary>
        /// <returns>Returns list of all lists</returns>
        public List<ListDataset> GetLists()
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                // Clear list
                lists.Clear();
                // The component is created fresh in every method, so the handler runs only for
                // this ListLists call. The handler appends into the shared lists field.
                spSite.OnList += new Spsite.OnListHandler(site_OnList);
                spSite.ListLists();
            }
            // The returned list is the instance field itself, so the next GetLists call clears and
            // refills what an earlier caller still holds.
            return lists;
        }

        /// <summary>
        /// Gets list titles
        /// </summary>
        /// <param name="onlyDocumentLibrary">Set true to get the title of document library only</param>
        /// <returns>Returns the list titles</returns>
        public List<string> GetListTitles(bool onlyDocumentLibrary)
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                // Clear list
                listTitles.Clear();

                // All lists raise OnList. Libraries only raise OnDocumentLibrary. Titles are
                // collected into the same shared list either way.
                if (!onlyDocumentLibrary)
                {
                    spSite.OnList += new Spsite.OnListHandler(site_OnListTitles);
                    spSite.ListLists();
                }
                else
                {
                    spSite.OnDocumentLibrary += new Spsite.OnDocumentLibraryHandler(site_OnDocumentLibrary);
                    spSite.ListLibraries();
                }
            }
            return listTitles;
        }

        public List<ItemConstruct> GetConstructs(bool onlyDocumentLibrary)
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                // Clear list
                items.Clear();

                // Either branch fills the shared items list with names and descriptions only.
                // Empty values are left unset.
                if (!onlyDocumentLibrary)
                {
                    spSite.OnList += new Spsite.OnListHandler(site_OnDocumentListOnly);
                    spSite.ListLists();
                }
                else
                {
                    spSite.OnDocumentLibrary += new Spsite.OnDocumentLibraryHandler(site_OnDocumentLibraryOnly);
                    spSite.ListLibraries();
                }
            }
            return items;
        }

        void site_OnDocumentListOnly(object sender, SpsiteListEventArgs e)
        {
            ItemConstruct item = new ItemConstruct();

            if (!String.IsNullOrEmpty(e.Title))
            {
                item.Name = e.Title;
            }

            if (!String.IsNullOrEmpty(e.Description))
            {
                item.Description = e.Description;
            }

            items.Add(item);
        }

        void site_OnDocumentLibraryOnly(object sender, SpsiteDocumentLibraryEventArgs e)
        {
            ItemConstruct item = new ItemConstruct();

            if (!String.IsNullOrEmpty(e.Title))
            {
                item.Name = e.Title;
            }

            if (!String.IsNullOrEmpty(e.Description))
            {
                item.Description = e.Description;
            }

            items.Add(item);
        }

        /// <summary>
        /// Gets all the fields from the list
        /// </summary>
        /// <param name="title">The list to describe</param>
        /// <returns>Returns the list fields</returns>
        public List<FieldConstruct> DescribeList(string title)
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                // Clear field list
                fields.Clear();
                spSite.OnColumn += new Spsite.OnColumnHandler(site_OnColumn);
                spSite.DescribeList(title);
            }
            // Returns the shared fields list. GetListColumns and later DescribeList calls clear
            // and refill this same instance.
            return fields;
        }

        public List<FieldConstruct> GetListColumns(string title)
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                // Clear field list
                fields.Clear();
                spSite.DescribeList(title);
                // The raw SOAP response of DescribeList is parsed here instead of using column
                // events. This gives access to the ReadOnly, Hidden and DisplayName attributes.
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // With no resolver, external DTDs and entities in the response are never fetched.
                document.XmlResolver = null;
                document.LoadXml(spSite.Config("SOAPResponse"));

                System.Xml.XmlNamespaceManager namespaceManager =
                    new System.Xml.XmlNamespaceManager(document.NameTable);
                namespaceManager.AddNamespace("sp", "http://schemas.microsoft.com/sharepoint/soap/");
                namespaceManager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                namespaceManager.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
                namespaceManager.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

                // Selects Field elements at any depth in the SharePoint SOAP namespace. Elements
                // outside the "sp" namespace are not matched.
                System.Xml.XmlNodeList fieldNodeList = document.SelectNodes("//sp:Field", namespaceManager);

                foreach (System.Xml.XmlNode fieldNode in fieldNodeList)
                {
                    string required = string.Empty;
                    if (fieldNode.Attributes["Required"] != null)
                        required = fieldNode.Attributes["Required"].Value;

                    string readOnly = string.Empty;
                    if (fieldNode.Attributes["ReadOnly"] != null)
                        readOnly = fieldNode.Attributes["ReadOnly"].Value;

                    string hidden = string.Empty;
                    if (fieldNode.Attributes["Hidden"] != null)
                        hidden = fieldNode.Attributes["Hidden"].Value;

                    string displayName = string.Empty;
                    if (fieldNode.Attributes["DisplayName"] != null)
                        displayName = fieldNode.Attributes["DisplayName"].Value;

                    // Every Field element is expected to carry a Name attribute. If it is missing,
                    // the indexer returns null and reading Value throws.
                    string internalName = fieldNode.Attributes["Name"].Value;

                    // remove the readonly, hidden and fieldName is empty
                    if (!readOnly.Equals("true", StringComparison.InvariantCultureIgnoreCase) && 
                        !hidden.Equals("true", StringComparison.InvariantCultureIgnoreCase) &&
                        !String.IsNullOrWhiteSpace(displayName))
                    {
                        FieldConstruct field = new FieldConstruct();
                        field.InternalName = internalName;
                        field.ColumnName = displayName;
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        void site_OnColumn(object sender, SpsiteColumnEventArgs e)
        {
            // remove the no name columns
            if (isListItems)
            {
                if (String.IsNullOrEmpty(e.ColumnName))
                    return;
            }

            FieldConstruct field = new FieldConstruct();
            field.InternalName = e.Name;
            field.ColumnName = e.DisplayName;
            field.Type = e.ColumnType;
            field.Required = e.IsRequired.ToString();
            fields.Add(field);
        }
        /// <summary>
        /// Creates new list
        /// </summary>
        /// <param name="spList">The list to create</param>
        public void CreateList(ListConstruct spList)
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                // The template name is parsed into the client object model's ListTemplateType,
                // with GenericList given as the fallback. Its numeric value is passed as the
                // template ID.
                ListTemplateType basetempId =
                    spList.BaseTemplate.StringToEnum<ListTemplateType>(ListTemplateType.GenericList);
                int templateId = (int)(basetempId);

                spSite.AddList(spList.Title, spList.Description, templateId);

                // add new columns
                if (spList.Fields != null && spList.Fields.Count > 0)
                {
                    spSite.Columns.Clear();
                    foreach (ColumnConstruct fieldData in spList.Fields)
                    {
                        SPColumn field = new SPColumn();
                        // Each column is sent as raw field schema XML taken from the construct, so
                        // the XML must already be valid for the server.
                        field.RawXML = fieldData.SchemaXml;
                        spSite.Columns.Add(field);
                    }

                    spSite.UpdateListColumns(spList.Title);
                }

                // In CreateList, only On or Off send an update. Any other value keeps the server
                // default.
                QuickLaunchOptions quickLaunchOption = 
                    spList.QuickLaunch.StringToEnum<QuickLaunchOptions>(QuickLaunchOptions.DefaultValue);
                if (quickLaunchOption == QuickLaunchOptions.On)
                    spSite.UpdateList(spList.Title, "OnQuickLaunch", "true");
                if (quickLaunchOption == QuickLaunchOptions.Off)
                    spSite.UpdateList(spList.Title, "OnQuickLaunch", "false");

                // During creation, attachments and versioning can only be switched on. Any value
                // other than "yes" leaves the server default in place.
                if (!String.IsNullOrEmpty(spList.EnableAttachments) &&
                    spList.EnableAttachments.Equals("yes", StringUtilities.OrdinalIgnoreCase))
                    spSite.UpdateList(spList.Title, "EnableAttachments", "true");
                if (!String.IsNullOrEmpty(spList.EnableVersioning) &&
                    spList.EnableVersioning.Equals("yes", StringUtilities.OrdinalIgnoreCase))
                    spSite.UpdateList(spList.Title, "EnableVersioning", "true");
            }
        }

        /// <summary>
        /// Removes the specified list
        /// </summary>
        /// <param name="title">The list to update</param>
        public void DeleteList(string title)
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                spSite.DeleteList(title);
            }
        }

        /// <summary>
        /// Updates the specified list
        /// </summary>
        /// <param name="spList">The list to update</param>
        public void UpdateList(ListConstruct spList)
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                if (!String.IsNullOrEmpty(spList.Description))
                {
                    spSite.UpdateList(spList.Title, "Description", spList.Description);
                }

                // An empty QuickLaunch leaves the setting alone. As in the object model client's
                // UpdateList, "yes" turns it on and any other value off.
                if (!String.IsNullOrEmpty(spList.QuickLaunch))
                {
                    QuickLaunchOptions quickLaunchOption = 
                        spList.QuickLaunch.Equals("yes", StringComparison.OrdinalIgnoreCase) ? QuickLaunchOptions.On : QuickLaunchOptions.Off;
                    if (quickLaunchOption == QuickLaunchOptions.On)
                        spSite.UpdateList(spList.Title, "OnQuickLaunch", "true");
                    if (quickLaunchOption == QuickLaunchOptions.Off)
                        spSite.UpdateList(spList.Title, "OnQuickLaunch", "false");
                }

                // add new columns
                if (spList.Fields != null && spList.Fields.Count > 0)
                {
                    spSite.Columns.Clear();
                    foreach (ColumnConstruct fieldData in spList.Fields)
                    {
                        SPColumn field = new SPColumn();
                        field.RawXML = fieldData.SchemaXml;
                        spSite.Columns.Add(field);
                    }

                    spSite.UpdateListColumns(spList.Title);
                }

                // remove columns
                if (!String.IsNullOrEmpty(spList.RemoveColumns))
                {
                    // Column names are split on commas exactly as given, with no trimming. "A, B"
                    // therefore asks to delete "A" and " B".
                    string[] columns = spList.RemoveColumns.Split(',');

                    // Columns is cleared again so that the columns just added are not sent a
                    // second time along with the deletions.
                    spSite.Columns.Clear();
                    foreach (string column in columns)
                    {
                        // Both name arguments are set to the same value. Only the Delete operation
                        // matters for these entries.
                        SPColumn spColumn = new SPColumn(column, column);
                        spColumn.UpdateOp = ColumnUpdateOps.Delete;
                        spSite.Columns.Add(spColumn);
                    }

                    spSite.UpdateListColumns(spList.Title);
                }

                // Unlike CreateList, any non-empty value other than "yes" here turns attachments
                // off. An empty value leaves the setting unchanged.
                if (!String.IsNullOrEmpty(spList.EnableAttachments))
                {
                    if (spList.EnableAttachments.Equals("yes", StringUtilities.OrdinalIgnoreCase))
                        spSite.UpdateList(spList.Title, "EnableAttachments", "true");
                    else
                        spSite.UpdateList(spList.Title, "EnableAttachments", "false");
                }
                // Same rule as attachments: "yes" enables versioning, any other non-empty value
                // disables it, and an empty value leaves it as it is.
                if (!String.IsNullOrEmpty(spList.EnableVersioning))
                {
                    if (!String.IsNullOrEmpty(spList.EnableVersioning) &&
                        spList.EnableVersioning.Equals("yes", StringUtilities.OrdinalIgnoreCase))
                        spSite.UpdateList(spList.Title, "EnableVersioning", "true");
                    else
                        spSite.UpdateList(spList.Title, "EnableVersioning", "false");
                }

                // The rename runs last on purpose. Every earlier UpdateList call identifies the
                // list by its current title, which would no longer match after the rename. The
                // rename itself is addressed by the list ID.
                if (!String.IsNullOrEmpty(spList.NewTitle))
                {
                    string guid = string.Empty;
                    Spsite.OnListHandler OnListDel = (sender, e) =>
                    {
                        // The title match ignores case. If several lists match, the last one
                        // listed wins. If none matches, guid stays empty and UpdateList receives
                        // an empty identifier.
                        if (e.Title.Equals(spList.Title, StringComparison.InvariantCultureIgnoreCase))
                            guid = e.Id;
                    };
                    spSite.OnList += OnListDel;
                    spSite.ListLists();
                    // Unsubscribing keeps the lambda from firing on any later ListLists call made
                    // on this component.
                    spSite.OnList -= OnListDel;
                    spSite.UpdateList(guid, "Title", spList.NewTitle);
                }//end of !String.IsNullOrEmpty(spList.NewTitle)
            }
        }

        /// <summary>
        /// Gets data set from a list
        /// </summary>
        /// <param name="title">SharePoint list Title</param>
        /// <param name="query">CAML query to query to data from the list</param>
        /// <param name="preserveColumnNames">Set true to preserve column names</param>
        /// <returns>Returns data set</returns>
        public AutoMate.Plugins.Types.DataSet GetListItems(string title, string query, bool preserveColumnNames)
        {
            AutoMate.Plugins.Types.DataSet destinationDataset = null;
            Splist spList = null;

            try
            {
                spList = new Splist(License);
                Connect(spList);
                spList.List = title;

                if (!query.Equals("<View><RowLimit>25</RowLimit></View>"))
                {
                    spList.Query = query;
                }

                // DescribeList reads isListItems inside site_OnColumn to drop columns that have no
                // ColumnName. The flag is instance state, so it is reset after the call, even when
                // it fails. This also means two calls on the same instance must not overlap.
                this.isListItems = true;
                List<FieldConstruct> fields;
                try
                {
                    fields = DescribeList(title);
                }
                finally
                {
                    this.isListItems = false;
                }

                IEnumerable<string> fieldColumns = fields.Select(n => n.InternalName);
                // Only the internal names of the described columns are requested. A column
                // filtered out by site_OnColumn therefore never appears in the result.
                spList.Config("IncludedFields=" + string.Join(",", fieldColumns.ToArray()));

                Dictionary<string, string> dCols = new Dictionary<string, string>();
                List<Dictionary<string, string>> dData = new List<Dictionary<string, string>>();

                bool hasMoreData = true;
                // Pages through the list. Each ListItems call returns one page, and the loop stops
                // once the component reports an empty ItemMarker. Rows from all pages are gathered
                // before the data set is built.
                while (hasMoreData)
                {
                    spList.ListItems();

                    for (int i = 0; i < spList.Items.Count; i++)
                    {
                        SPItem spItem = spList.Items[i];
                        Dictionary<string, string> rowData = new Dictionary<string, string>();
                        for (int j = 0; j < spItem.FieldCount; j++)
                        {
                            spItem.FieldIndex = j;
                            // The "ows_" prefix and every underscore are removed from the field
                            // name. Example: "ows_Title" becomes "Title" and "ows_Due_Date" becomes
                            // "DueDate". Two names that reduce to the same key would make
                            // rowData.Add throw on the duplicate.
                            string fieldName = (spItem.FieldName.StartsWith("ows_") ? spItem.FieldName.Substring(4) : spItem.FieldName).Replace("_", string.Empty);
                            if (!dCols.ContainsKey(fieldName))
                                dCols.Add(fieldName, string.Empty);

                            rowData.Add(fieldName, spItem.FieldValue);
                        }
                        dData.Add(rowData);
                    }

                    if (String.IsNullOrEmpty(spList.ItemMarker))
                        hasMoreData = false;
                }// loop

                // If no item carried any field, the method returns null instead of an empty data
                // set.
                if (dCols.Count > 0)
                {
                    // Column order is the order in which each field name was first seen across all
                    // rows.
                    string[] colNames = dCols.Keys.ToArray();
                    destinationDataset = new AutoMate.Plugins.Types.DataSet(colNames);

                    foreach (Dictionary<string, string> data in dData)
                    {
                        List<string> values = new List<string>();
                        foreach (string colName in dCols.Keys)
                        {
                            string cellValue = string.Empty;
                            // A row that lacks a column gets null in that cell, because
                            // TryGetValue sets its out value to the default when the key is
                            // missing.
                            data.TryGetValue(colName, out cellValue);
                            values.Add(cellValue);
                        }

                        destinationDataset.Rows.Add(destinationDataset.CreateRow(values.ToArray()));
                    }
                }
            }
            finally
            {
                if (spList != null)
                    spList.Dispose();
            }

            return destinationDataset;
        }

        /// <summary>
        /// Adds an item to specified list
        /// </summary>
        /// <param name="title">The list to add to</param>
        /// <param name="fieldData">List of field data consisting of 
        /// List of two string values. First value is internal name and second value is value of internal name</param>
        public void AddListItem(string title, List<CellDataConstruct> fieldData)
        {
            using (Splist spList = new Splist(License))
            {
                Connect(spList);

                // check if we are adding a file to a library
                int listNameIndex = title.IndexOf(System.IO.Path.AltDirectorySeparatorChar);
                if (listNameIndex > 0)
                {
                    spList.List = title.Substring(0, listNameIndex);
                }
                else
                {
                    spList.List = title;
                }

                SPItem spItem = new SPItem();

                // FieldCount must be set before FieldIndex selects each slot. Each FieldName and
                // FieldValue pair is written into the slot chosen by the current FieldIndex.
                spItem.FieldCount = fieldData.Count;

                for (int i = 0; i < fieldData.Count; i++)
                {
                    spItem.FieldIndex = i;
                    spItem.FieldName = fieldData[i].Name;
                    spItem.FieldValue = fieldData[i].Value;
                }

                // The Items collection is cleared so that only this one item is sent.
                spList.Items.Clear();
                spList.Items.Add(spItem);

                // check if we are adding a file to a library
                if (listNameIndex > 0)
                {
                    string siteUrl =
                        this.sharePointServer.SiteURL.Substring(this.sharePointServer.SiteURL.IndexOf
                        (System.IO.Path.AltDirectorySeparatorChar, 8));
                    siteUrl = siteUrl.TrimEnd(System.IO.Path.AltDirectorySeparatorChar);
                    string folder = string.Format("{0}/Lists/{1}", siteUrl, title);
                    spList.Config("Subfolder=" + folder);
                }

                spList.AddItems();
            }
        }

        /// <summary>
        /// Deletes an item from specified list
        /// </summary>
        /// <param name="title">The list to delete from</param>
        /// <param name="ids">The specified list item ID</param>
        public void RemoveListItem(string title, string ids, string query)
        {
            using (Splist spList = new Splist(License))
            {
                Connect(spList);
                spList.List = title;

                // With no IDs, the items matched by the query are deleted page by page. Each pass
                // lists one page and then deletes the items just listed. The marker is read before
                // the delete so the loop knows whether another page follows.
                if (string.IsNullOrEmpty(ids))
                {
                    if (!query.Equals("<View><RowLimit>25</RowLimit></View>"))
                    {
                        spList.Query = query;
                    }

                    bool hasMoreData = true;
                    while (hasMoreData)
                    {
                        spList.ListItems();
                        hasMoreData = !String.IsNullOrEmpty(spList.ItemMarker);

                        //delete the item
                        spList.DeleteItems();
                    }
                }
                else
                {
                    // IDs are comma-separated and sent untrimmed. Each ID becomes its own item
                    // carrying only the "ID" field.
                    string[] spItemIDs = ids.Split(',');
                    spList.Items.Clear();
                    foreach (string spItemID in spItemIDs)
                    {
                        SPItem spItem = new SPItem();

                        spItem.FieldCount = 1;
                        spItem.FieldIndex = 0;
                        spItem.FieldName = "ID";
                        spItem.FieldValue = spItemID;

                        spList.Items.Add(spItem);
                    }
                    spList.DeleteItems();
                }
            }
        }

        /// <summary>
        /// Updates an item in the specified list
        /// </summary>
        /// <param name="title">The list of the item to update</param>
        /// <param name="id">The ID of the item to update</param>
        /// <param name="fieldData">List of field data consisting of 
        /// List of two string values. First value is internal name and second value is value of internal name</param>
        public void UpdateListItem(string title, string id, List<CellDataConstruct> fieldData)
        {
            using (Splist spList = new Splist(License))
            {
                Connect(spList);
                spList.List = title;
                SPItem spItem = new SPItem();
                // Slot 0 always holds the ID that identifies the item. The given fields occupy
                // slots 1 through n, so n fields need n + 1 slots.
                spItem.FieldCount = fieldData.Count + 1; // 1 is for ID field
                spItem.FieldIndex = 0;
                spItem.FieldName = "ID";
                spItem.FieldValue = id;

                for (int i = 0; i < fieldData.Count; i++)
                {
                    // Offset by one so that no field overwrites the ID in slot 0.
                    spItem.FieldIndex = i + 1; // to include ID field
                    spItem.FieldName = fieldData[i].Name;
                    spItem.FieldValue = fieldData[i].Value;
                }

                spList.Items.Clear();
                spList.Items.Add(spItem);

                spList.UpdateItems();
            }
        }

        #endregion

        #region File Operations

        /// <summary>
        /// Gets files of the specified library
        /// </summary>
        /// <param name="title">The library to get the files from</param>
        /// <param name="query">CAML query used to get the files</param>
        /// <param name="preserveColumnNames">Set true to preserver the original column names</param>
        /// <returns>Returns data set of the files</returns>
        public AutoMate.Plugins.Types.DataSet GetFiles(string title, string query, bool preserveColumnNames)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);
                // documentsDataset is shared by GetFiles and GetFolders. It is cleared at the
                // start of each call, and the same instance is returned each time.
                this.documentsDataset.Rows.Clear();

                int libraryIndex = title.IndexOf(System.IO.Path.AltDirectorySeparatorChar);

                if (libraryIndex > 0)
                {
                    spdata.DocumentLibrary = title.Substring(0, libraryIndex);
                    // With a title like "lib/sub", the library is "lib". The whole title, library
                    // name included, is passed as the subfolder.
                    spdata.Config("Subfolder=" + title);
                }
                else
                {
                    spdata.DocumentLibrary = title;
                }

                spdata.OnDocument += new Spdocuments.OnDocumentHandler(documents_OnDocument);
                spdata.List();
            }

            return this.documentsDataset;
        }

        /// <summary>
        /// Gets the all items in a flat way(including the all levels of folders)
        /// </summary>
        /// <param name="title">SharePoint list Title</param>
        /// <param name="subFolderPath">Server relavtive URL of subfoler</param>
        /// <returns>Returns the item construct</returns>
        public List<ItemConstruct> GetAllItems(string title, string subFolderPath)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);
                // items is shared with GetConstructs and cleared at the start of each call. The
                // returned list is the same instance and is refilled by the next call.
                this.items.Clear();

                spdata.DocumentLibrary = title;

                if (!String.IsNullOrWhiteSpace(subFolderPath))
                {
                    string libraryTitle = string.Empty;
                    string documentName = string.Empty;
                    this.GetTitleandDocumentName(subFolderPath, out libraryTitle, out documentName);
                    // The subfolder is built from the parsed title and name, joined with a slash.
                    spdata.Config(string.Format("Subfolder={0}{1}{2}", libraryTitle, Path.AltDirectorySeparatorChar, documentName));
                }

                spdata.OnDocument += new Spdocuments.OnDocumentHandler(documents_OnItem);
                spdata.List();
            }

            return this.items;
        }

        /// <summary>
        /// Downloads a file from the specified library
        /// </summary>
        /// <param name="serverRelativeUrl">Server relative path of the file</param>
        /// <param name="fileName">Downloaded file name</param>
        public void DownloadFile(string serverRelativeUrl, string fileName)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                string libraryTitle = string.Empty;
                string documentName = string.Empty;
                this.GetTitleandDocumentName(serverRelativeUrl, out libraryTitle, out documentName);

                Connect(spdata);
                spdata.DocumentLibrary = libraryTitle;
                spdata.LocalFile = fileName;
                spdata.Get(documentName);
            }
        }

        /// <summary>
        /// Uploads a file to into the specified library
        /// </summary>
        /// <param name="fileName">The file to upload</param>
        /// <param name="serverRelativeUrl">URL of the library</param>
        /// <param name="overwrite">Set true to overwrite the existing file</param>
        public void UploadFile(string fileName, string serverRelativeUrl, bool overwrite)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                string libraryTitle = string.Empty;
                string documentName = string.Empty;
                this.GetTitleandDocumentName(serverRelativeUrl, out libraryTitle, out documentName);

                Connect(spdata);
                spdata.DocumentLibrary = libraryTitle;
                spdata.LocalFile = fileName;
                spdata.Add(documentName);
            }
        }

        public void SetMetatags(string serverRelativeUrl, string library, Dictionary<string, string> metaTags, out string uniqueId)
        {
            //not support
            uniqueId = string.Empty;

            return;
        }

        /// <summary>
        /// Gets metatags from the specified library
        /// </summary>
        /// <param name="library">The library to get metatags from</param>
        /// <param name="userMetatags">User requested metatags</param>
        /// <returns>Returns the metatags</returns>
        public Dictionary<string, string> GetMetatags(string library, IList<MetatagConstruct> userMetatags)
        {
            //not support
            return null;
        }

        /// <summary>
        /// Deletes a file from specified library
        /// </summary>
        /// <param name="serverRelativeUrl">Server relative path of the file</param>
        public void DeleteFile(string serverRelativeUrl)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                string libraryTitle = string.Empty;
                string documentName = string.Empty;
                this.GetTitleandDocumentName(serverRelativeUrl, out libraryTitle, out documentName);

                Connect(spdata);
                spdata.DocumentLibrary = libraryTitle;
                spdata.Delete(documentName);
            }
        }

        /// <summary>
        /// Checks in the file
        /// </summary>
        /// <param name="localFile">Local fie path</param>
        /// <param name="serverRelativeUrl">Server relative path of the file</param>
        /// <param name="comment">Comment to be added</param>
        public void CheckIn(string localFile, string serverRelativeUrl, string comment, string checkInType)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                string libraryTitle = string.Empty;
                string documentName = string.Empty;
                this.GetTitleandDocumentName(serverRelativeUrl, out libraryTitle, out documentName);

                Connect(spdata);
                spdata.DocumentLibrary = libraryTitle;
                // The local file is set only when a path is given. Otherwise only the check-in and
                // its comment are sent.
                if (!String.IsNullOrWhiteSpace(localFile))
                    spdata.LocalFile = localFile;
                
                spdata.CheckIn(documentName, comment);
            }
        }

        /// <summary>
        /// Checks out the file
        /// </summary>
        /// <param name="serverRelativeUrl">Server relative path of the file</param>
        public void CheckOut(string serverRelativeUrl)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                string libraryTitle = string.Empty;
                string documentName = string.Empty;
                this.GetTitleandDocumentName(serverRelativeUrl, out libraryTitle, out documentName);

                Connect(spdata);
                spdata.DocumentLibrary = libraryTitle;

                spdata.CheckOut(documentName);
            }
        }

        /// <summary>
        /// Undo checks out the file
        /// </summary>
        /// <param name="serverRelativeUrl">Server relative path of the file</param>
        public void UndoCheckOut(string serverRelativeUrl)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                string libraryTitle = string.Empty;
                string documentName = string.Empty;
                this.GetTitleandDocumentName(serverRelativeUrl, out libraryTitle, out documentName);

                Connect(spdata);
                spdata.DocumentLibrary = libraryTitle;

                spdata.DiscardCheckout(documentName);
            }
        }

        /// <summary>
        /// Moves a file to a new location
        /// </summary>
        /// <param name="serverRelativeUrl">Source file name</param>
        /// <param name="newUrl">Destination file name</param>
        public void Move(string serverRelativeUrl, string newUrl, string moveOpertations)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);
                string libraryTitle = string.Empty;
                string filename = string.Empty;
                this.GetTitleandDocumentName(serverRelativeUrl, out libraryTitle, out filename);
                string newLibraryTitle = string.Empty;
                string newFileName = string.Empty;
                this.GetTitleandDocumentName(newUrl, out newLibraryTitle, out newFileName);

                spdata.DocumentLibrary = libraryTitle;

                // Both library titles come back lower-cased from GetTitleandDocumentName, and this
                // comparison also ignores case. In that case the move is a rename inside the same
                // library.
                if (libraryTitle.Equals(newLibraryTitle, StringUtilities.OrdinalIgnoreCase))
                {
                    spdata.Rename(filename, newFileName);
                }
                else
                {
                    // remove the library title
                    if (newLibraryTitle.StartsWith(libraryTitle))
                        newLibraryTitle = newLibraryTitle.Replace(libraryTitle + System.IO.Path.AltDirectorySeparatorChar, string.Empty);

                    spdata.Rename(filename, newLibraryTitle + System.IO.Path.AltDirectorySeparatorChar + newFileName);
                }
            }
        }

        #endregion

        #region Folder Operations

        /// <summary>
        /// Get folders from the specified library
        /// </summary>
        /// <param name="title">The library to get folders from</param>
        /// <param name="preserveColumnNames">Set true to preserve the column names as same on the folders</param>
        /// <returns>Returns list of folders</returns>
        public AutoMate.Plugins.Types.DataSet GetFolders(string title, bool preserveColumnNames)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);
                this.documentsDataset.Rows.Clear();

                int libraryIndex = title.IndexOf(System.IO.Path.AltDirectorySeparatorChar);

                if (libraryIndex > 0)
                {
                    spdata.DocumentLibrary = title.Substring(0, libraryIndex);
                    spdata.Config("Subfolder=" + title);
                }
                else
                {
                    spdata.DocumentLibrary = title;
                }

                spdata.OnDocument += new Spdocuments.OnDocumentHandler(documents_OnFolderDocument);
                spdata.List();
            }

            return this.documentsDataset;
        }

        /// <summary>
        /// Creates a new folder to the specified library
        /// </summary>
        /// <param name="title">The specified library</param>
        /// <param name="folderUrl">Server relative URL of a existing folder in which the new folder will be created</param>
        /// <param name="folderName">The folder to create</param>
        public void CreateFolder(string title, string folderUrl, string folderName)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);
                // In a given folder, the library path is the folder's path below the site.
                if (!String.IsNullOrWhiteSpace(folderUrl))
                    this.GetTitleandDocumentName(folderUrl.TrimEnd(Path.AltDirectorySeparatorChar) + Path.AltDirectorySeparatorChar + folderName, out title, out folderName);
                spdata.DocumentLibrary = title;
                spdata.AddFolder(folderName);
            }
        }

        /// <summary>
        /// Deletes a sub folder from the specified library
        /// </summary>
        /// <param name="serverRelativeUrl">>Server relative URL of a existing folder which will be deleted</param>
        public void DeleteFolder(string serverRelativeUrl)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);
                string libraryTitle = string.Empty;
                string documentName = string.Empty;
                this.GetTitleandDocumentName(serverRelativeUrl, out libraryTitle, out documentName);
                spdata.DocumentLibrary = libraryTitle;
                spdata.Delete(documentName);
            }
        }

        /// <summary>
        /// Renames a folder
        /// </summary>
        /// <param name="title">The library where the folder is located</param>
        /// <param name="folderName">The folder to rename</param>
        /// <param name="newName">New name of the folder</param>
        /// <param name="parentFolderUrl">>Server relative URL of the parent folder which will be deleted</param>
        public void RenameFolder(string title, string folderName, string newName, string parentFolderUrl)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);
                // In a given parent folder, the library path is the parent's path below the site.
                if (!String.IsNullOrWhiteSpace(parentFolderUrl))
                    this.GetTitleandDocumentName(parentFolderUrl.TrimEnd(Path.AltDirectorySeparatorChar) + Path.AltDirectorySeparatorChar + folderName, out title, out folderName);
                spdata.DocumentLibrary = title;
                spdata.Rename(folderName, newName);
            }
        }

        #endregion

        #region Attachment Operations

        /// <summary>
        /// Gets the list of attachments for a given SharePoint item
        /// </summary>
        /// <param name="listName">The name of the list</param>
        /// <param name="itemId">The ID of the list item</param>
        /// <returns>Returns the list of attachments</returns>
        public List<AttachmentDataset> GetAttachments(string listName, string itemId)
        {
            using (Splist spList = new Splist(License))
            {
                Connect(spList);

                attachments.Clear();
                spList.List = listName;
                spList.OnAttachment += new Splist.OnAttachmentHandler(documents_OnAttachment);
                spList.ListAttachments(itemId);
            }

            return attachments;
        }

        /// <summary>
        /// Handles Attachment Event
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Event data</param>
        private void documents_OnAttachment(object sender, SplistAttachmentEventArgs e)
        {
            AttachmentDataset attachment = new AttachmentDataset();
            string url = e.URL;

            if (!String.IsNullOrEmpty(url))
            {
                int index = url.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
                // With no slash after position 0, the Name stays unset.
                if (index > 0)
                    attachment.Name = url.Substring(index + 1);

                attachment.ServerRelativeUrl = url.Substring(url.IndexOf(System.IO.Path.AltDirectorySeparatorChar, 8));
            }

            attachments.Add(attachment);
        }

        /// <summary>
        /// Uploads a file to a SharePoint attachment
        /// </summary>
        /// <param name="fileName">Full path to the file to upload</param>
        /// <param name="listName">Name of the list</param>
        /// <param name="overwrite">Determines whether or not to overwrite an existing file with the same name</param>
        /// <param name="itemId">Unique identifier for the SharePoint item</param>
        public void AddAttachment(string fileName, string listName, string itemId, bool overwrite)
        {
            using (Splist spList = new Splist(License))
            {
                Connect(spList);

                spList.List = listName;
                spList.AddAttachment(itemId, fileName);
            }
        }

        /// <summary>
        /// Deletes an attachment from a SharePoint item
        /// </summary>
        /// <param name="fileName">The name of the file to be deleted</param>
        /// <param name="listName">Name of the list</param>
        /// <param name="itemId">Unique identifier for the SharePoint item</param>
        public void DeleteAttachment(string fileName, string listName, string itemId)
        {
            using (Splist spList = new Splist(License))
            {
                Connect(spList);
                spList.List = listName;
                string fileUrl = string.Format("{0}/Lists/{1}/Attachments/{2}/{3}", 
                    this.sharePointServer.SiteURL, listName, itemId, fileName);
                spList.DeleteAttachment(itemId, fileUrl);
            }
        }

        /// <summary>
        /// Downloads an attachment from a SharePoint item
        /// </summary>
        /// <param name="fileName">The name of the file to download</param>
        /// <param name="remotefileName">The name of the file in the download site</param>
        /// <param name="listName">Name of the list</param>
        /// <param name="itemId">Unique identifier for the SharePoint item</param>
        public void DownloadAttachment(string fileName, string remotefileName, string listName, string itemId)
        {
            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);

                // The component URL is pointed at the site's "Lists" path so that the list behaves
                // as a library. The attachment is then fetched as "Attachments/{itemId}/{file}"
                // relative to it.
                spdata.URL = string.Format("{0}/Lists", this.sharePointServer.SiteURL);
                spdata.DocumentLibrary = listName;
                string filefullPath = string.Format("Attachments/{0}/{1}", itemId, remotefileName);

                spdata.LocalFile = fileName;

                spdata.Get(filefullPath);
            }
        }

        #endregion

        #region Site Operations

        /// <summary>
        /// Gets all the Sites
        /// </summary>
        /// <returns>Returns list of Sites</returns>
        public List<SiteConstruct> GetSites()
        {
            using (Spsite spSite = new Spsite(License))
            {
                Connect(spSite);
                // Clear the list
                sites.Clear();
                spSite.OnSubSite += new Spsite.OnSubSiteHandler(site_OnSubSite);
                spSite.ListSubSites();
            }
            return sites;
        }

        /// <summary>
        /// Handles the On Subsite event. This event fired for each sub site
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Event data</param>
        void site_OnSubSite(object sender, SpsiteSubSiteEventArgs e)
        {
            SiteConstruct siteConstruct = new SiteConstruct();

            // Empty title or URL values are left unset on the construct.
            if (!String.IsNullOrEmpty(e.Title))
                siteConstruct.Title = e.Title;
            if (!String.IsNullOrEmpty(e.URL))
                siteConstruct.Url = e.URL;

            sites.Add(siteConstruct);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Establishes a connection to the specified SharePoint Site
        /// </summary>
        /// <param name="site">Spsite object which does the connection</param>
        private void Connect(Spsite site)
        {
            site.URL = sharePointServer.SiteURL;
            if (!String.IsNullOrEmpty(sharePointServer.AuthenticationMode) &&
                !sharePointServer.AuthenticationMode.StartsWith("auth"))
            {
                // The stored AuthenticationMode is changed in place to carry the "auth" prefix the
                // enum names use. Example: "Ntlm" becomes "authNtlm". Because of the StartsWith
                // check, later calls do not add the prefix twice.
                sharePointServer.AuthenticationMode = "auth" + sharePointServer.AuthenticationMode;
            }
            // authNtlm is passed to StringToEnum as the fallback scheme.
            site.AuthScheme = sharePointServer.AuthenticationMode.StringToEnum<SpsiteAuthSchemes>
                (SpsiteAuthSchemes.authNtlm);
            site.User = sharePointServer.DomainName + Path.DirectorySeparatorChar + sharePointServer.Username;
            site.Password = sharePointServer.Password;

            // A proxy is set only when a server name is given. Its port and credentials are copied
            // as they are.
            if (sharePointServer.Proxy != null && !String.IsNullOrEmpty(sharePointServer.Proxy.Server))
            {
                Proxy proxy = new Proxy();
                proxy.Server = sharePointServer.Proxy.Server;
                proxy.Port = sharePointServer.Proxy.Port;
                proxy.User = sharePointServer.Proxy.Username;
                proxy.Password = sharePointServer.Proxy.Password;
                site.Proxy = proxy;
            }

            site.Timeout = sharePointServer.Timeout;

            // The client certificate is set only when the setting is non-empty.
            if (!String.IsNullOrEmpty(sharePointServer.Certificate))
                site.SSLCert = new Certificate(sharePointServer.Certificate);

            // The component here is always newly created, so this handler is attached once per
            // component.
            site.OnSSLServerAuthentication += new Spsite.OnSSLServerAuthenticationHandler(site_OnSSLServerAuthentication);
        }

        /// <summary>
        /// Establishes a connection to the specified SharePoint Site
        /// </summary>
        /// <param name="list">List object which does the connection</param>
        private void Connect(Splist list)
        {
            list.URL = sharePointServer.SiteURL;
            if (!String.IsNullOrEmpty(sharePointServer.AuthenticationMode) &&
                !sharePointServer.AuthenticationMode.StartsWith("auth"))
            {
                // Same in-place "auth" prefixing as the Spsite overload, applied to the same
                // shared server settings.
                sharePointServer.AuthenticationMode = "auth" + sharePointServer.AuthenticationMode;
            }
            list.AuthScheme = sharePointServer.AuthenticationMode.StringToEnum<SplistAuthSchemes>
                (SplistAuthSchemes.authNtlm);
            list.User = sharePointServer.DomainName + Path.DirectorySeparatorChar + sharePointServer.Username;
            list.Password = sharePointServer.Password;

            if (sharePointServer.Proxy != null && !String.IsNullOrEmpty(sharePointServer.Proxy.Server))
            {
                Proxy proxy = new Proxy();
                proxy.Server = sharePointServer.Proxy.Server;
                proxy.Port = sharePointServer.Proxy.Port;
                proxy.User = sharePointServer.Proxy.Username;
                proxy.Password = sharePointServer.Proxy.Password;
                list.Proxy = proxy;
            }

            list.Timeout = sharePointServer.Timeout;

            if (!String.IsNullOrEmpty(sharePointServer.Certificate))
                list.SSLCert = new Certificate(sharePointServer.Certificate);

            list.OnSSLServerAuthentication += new Splist.OnSSLServerAuthenticationHandler(list_OnSSLServerAuthentication);
        }

        /// <summary>
        /// Establishes a connection to the specified SharePoint Site
        /// </summary>
        /// <param name="doc">Document object which does the connection</param>
        private void Connect(Spdocuments doc)
        {
            doc.URL = sharePointServer.SiteURL;
            if (!String.IsNullOrEmpty(sharePointServer.AuthenticationMode) &&
                !sharePointServer.AuthenticationMode.StartsWith("auth"))
            {
                // Same in-place "auth" prefixing as the Spsite overload.
                sharePointServer.AuthenticationMode = "auth" + sharePointServer.AuthenticationMode;
            }
            doc.AuthScheme = sharePointServer.AuthenticationMode.StringToEnum<SpdocumentsAuthSchemes>
                (SpdocumentsAuthSchemes.authNtlm);
            doc.User = sharePointServer.DomainName + Path.DirectorySeparatorChar + sharePointServer.Username;
            doc.Password = sharePointServer.Password;

            if (sharePointServer.Proxy != null && !String.IsNullOrEmpty(sharePointServer.Proxy.Server))
            {
                Proxy proxy = new Proxy();
                proxy.Server = sharePointServer.Proxy.Server;
                proxy.Port = sharePointServer.Proxy.Port;
                proxy.User = sharePointServer.Proxy.Username;
                proxy.Password = sharePointServer.Proxy.Password;
                doc.Proxy = proxy;
            }

            doc.Timeout = sharePointServer.Timeout;

            if (!String.IsNullOrEmpty(sharePointServer.Certificate))
                doc.SSLCert = new Certificate(sharePointServer.Certificate);

            doc.OnSSLServerAuthentication += new Spdocuments.OnSSLServerAuthenticationHandler(doc_OnSSLServerAuthentication);
        }

        void doc_OnSSLServerAuthentication(object sender, SpdocumentsSSLServerAuthenticationEventArgs e)
        {
            // The handler only ever sets Accept to true. When the flag is off, the component's own
            // decision is left as it is.
            if (sharePointServer.IgnoreServerCertificate)
            {
                e.Accept = true;
            }
        }

        void site_OnSSLServerAuthentication(object sender, SpsiteSSLServerAuthenticationEventArgs e)
        {
            if (sharePointServer.IgnoreServerCertificate)
            {
                e.Accept = true;
            }
        }

        void list_OnSSLServerAuthentication(object sender, SplistSSLServerAuthenticationEventArgs e)
        {
            if (sharePointServer.IgnoreServerCertificate)
            {
                e.Accept = true;
            }
        }

        /// <summary>
        /// Handles Site's OnList event
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Event data</param>
        void site_OnList(object sender, SpsiteListEventArgs e)
        {
            ListDataset list = new ListDataset();

            if (!String.IsNullOrEmpty(e.Title))
                list.Title = e.Title;
            if (!String.IsNullOrEmpty(e.Id))
                list.Id = e.Id;
            if (!String.IsNullOrEmpty(e.Description))
                list.Description = e.Description;
            if (!String.IsNullOrEmpty(e.Created))
                list.Created = e.Created;
            if (!String.IsNullOrEmpty(e.Modified))
                list.Modified = e.Modified;
            // Numeric and enum values are always stored as text. Empty text fields are left unset.
            list.ItemCount = e.ItemCount.ToString();
            list.BaseTemplate = e.ListType.ToString();
            list.BaseType = e.ListBaseType.ToString();

            lists.Add(list);
        }

        /// <summary>
        /// Handles Site's OnList event only for the list titles
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Event data</param>
        void site_OnListTitles(object sender, SpsiteListEventArgs e)
        {
            if (!String.IsNullOrEmpty(e.Title))
            {
                listTitles.Add(e.Title);
            }
        }

        /// <summary>
        /// Handles Site's OnDocumentLibrary event only for document library titles
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Event data</param>
        void site_OnDocumentLibrary(object sender, SpsiteDocumentLibraryEventArgs e)
        {
            if (!String.IsNullOrEmpty(e.Title))
            {
                listTitles.Add(e.Title);
            }
        }

        /// <summary>
        /// Handles Documents' OnDocument event
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Event data</param>
        void documents_OnDocument(object sender, SpdocumentsDocumentEventArgs e)
        {
            // Only files are kept here. Folders are collected by documents_OnFolderDocument
            // instead.
            if (!e.IsFolder)
            {
                documentsDataset.Rows.Add
                    (documentsDataset.CreateRow(new string[] 
                    {e.FileName,e.FileReference, e.Created, e.Modified, e.Author, e.CheckedOutBy, e.SourceControlVersion }));
            }
        }

        /// <summary>
        /// Handles Documents' OnDocument event for sub folder
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Event data</param>
        void documents_OnFolderDocument(object sender, SpdocumentsDocumentEventArgs e)
        {
            // Only folders are kept, with the same columns as the file listing.
            if (e.IsFolder)
            {
                documentsDataset.Rows.Add
                    (documentsDataset.CreateRow(new string[] 
                    {e.FileName,e.FileReference, e.Created, e.Modified, e.Author, e.CheckedOutBy, e.SourceControlVersion }));
            }
        }

        /// <summary>
        /// Handles the On Document event for definding all includeing sub folders
        /// </summary>
        /// <param name="sender">Object that raised this event</param>
        /// <param name="e">Event data</param>
        void documents_OnItem(object sender, SpdocumentsDocumentEventArgs e)
        {
            ItemConstruct item = new ItemConstruct();
            item.Name = e.FileName;
            item.Path = e.FileReference;
            if (!String.IsNullOrEmpty(e.Modified))
                item.Date = Convert.ToDateTime(e.Modified);
            // Folders and files are both added, giving a flat listing across all folder levels.
            item.Type = (e.IsFolder) ? AutoMate.Utilities.v11.Filter.ItemType.Folder : AutoMate.Utilities.v11.Filter.ItemType.File;// 1, 0

            items.Add(item);
        }

        /// <summary>
        /// Gets the library title and file name from server relative URL
        /// </summary>
        /// <param name="serverRelativeUrl">Server relative URL of the file</param>
        /// <param name="title">Library title</param>
        /// <param name="documentName">Document or file name</param>
        private void GetTitleandDocumentName(string serverRelativeUrl, out string title, out string documentName)
        {
            // initialize
            title = string.Empty;
            documentName = string.Empty;
            string siteUrl = this.sharePointServer.SiteURL.ToLower();
            string fullUrl = serverRelativeUrl.ToLower();
            string rootUrl = siteUrl.Substring(0, siteUrl.IndexOf(System.IO.Path.AltDirectorySeparatorChar, 8));
            // A path without a leading slash gets one inserted, so "sites/team/lib/a.txt" and
            // "/sites/team/lib/a.txt" resolve the same way.
            string newUrl = fullUrl.StartsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()) ?
            rootUrl + fullUrl : rootUrl + System.IO.Path.AltDirectorySeparatorChar + fullUrl;
            string libraryAndDocName = newUrl.Replace(siteUrl + System.IO.Path.AltDirectorySeparatorChar,
                string.Empty);
            // Only the last slash splits the path, so nested folders stay in the title. Example:
            // "lib/sub/a.txt" gives title "lib/sub" and name "a.txt".
            int index = libraryAndDocName.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
            if (index > 0)
            {
                title = libraryAndDocName.Substring(0, index);
                documentName = Path.GetFileName(serverRelativeUrl);
            }
        }

        #endregion
    }
}
