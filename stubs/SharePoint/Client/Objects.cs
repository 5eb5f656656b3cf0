// SharePoint stand-in, written for this project; it is not Microsoft's client library. The client
// object model's objects (webs, lists, fields, items, folders, files, views, users, groups, roles)
// as thin deferred views of the farm model in SharePointStandIn: each method queues its work on
// the context, which runs it on the farm at ExecuteQuery.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using M = SharePointStandIn;

namespace Microsoft.SharePoint.Client
{
    public class ListCreationInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public int TemplateType { get; set; } = (int)ListTemplateType.GenericList;
        public QuickLaunchOptions QuickLaunchOption { get; set; }
    }

    public class ListItemCreationInformation
    {
        public string FolderUrl { get; set; }
        public string LeafName { get; set; }
        public FileSystemObjectType UnderlyingObjectType { get; set; }
    }

    /// <summary>
    /// The client library's class also takes the content as a Content byte array; this stub reads
    /// the bytes only from ContentStream.
    /// </summary>
    public class FileCreationInformation
    {
        public string Url { get; set; }
        public Stream ContentStream { get; set; }
        public bool Overwrite { get; set; }
        internal byte[] Bytes => File.ReadAll(ContentStream);
    }

    public class AttachmentCreationInformation
    {
        public string FileName { get; set; }
        public Stream ContentStream { get; set; }
    }

    public class WebCreationInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public int Language { get; set; }
        public string WebTemplate { get; set; }
        public bool UseSamePermissionsAsParentSite { get; set; }
    }

    public class GroupCreationInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class UserCreationInformation
    {
        public string LoginName { get; set; }
        public string Title { get; set; }
        public string Email { get; set; }
    }

    public class RoleDefinitionCreationInformation
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public BasePermissions BasePermissions { get; set; }
    }

    public class ViewCreationInformation
    {
        public string Title { get; set; }
        public ViewType ViewTypeKind { get; set; }
        public uint RowLimit { get; set; } = 30;
        public string Query { get; set; }
        public string[] ViewFields { get; set; }
        public bool SetAsDefaultView { get; set; }
    }

    public class CamlQuery
    {
        public string ViewXml { get; set; }
        public string FolderServerRelativeUrl { get; set; }
        public ListItemCollectionPosition ListItemCollectionPosition { get; set; }
        public static CamlQuery CreateAllFoldersQuery() => new CamlQuery
        {
            ViewXml = "<View Scope='RecursiveAll'><Query><Where><Eq><FieldRef Name='FSObjType'/><Value Type='Integer'>1</Value></Eq></Where></Query></View>",
        };
    }

    public class ListItemCollectionPosition
    {
        public string PagingInfo { get; set; }
    }

    public class FieldLookupValue
    {
        public int LookupId { get; set; }
        public string LookupValue { get; set; }
    }

    public class FileInformation : IDisposable
    {
        internal FileInformation(Stream stream) { Stream = stream; }
        public Stream Stream { get; }
        public void Dispose() => Stream.Dispose();
    }

    /// <summary>A set of PermissionKind values.</summary>
    public class BasePermissions
    {
        internal ulong Mask;
        static ulong Bit(PermissionKind kind) => kind == PermissionKind.FullMask ? ulong.MaxValue >> 1 : kind == PermissionKind.EmptyMask ? 0 : 1UL << (int)kind - 1;
        /// <summary>
        /// Set(EmptyMask) ORs in zero and so leaves the mask as it was, whereas the client
        /// library's Set(EmptyMask) clears every permission.
        /// </summary>
        public void Set(PermissionKind permissionKind) => Mask |= Bit(permissionKind);
        public bool Has(PermissionKind permissionKind) => permissionKind == PermissionKind.EmptyMask || (Mask & Bit(permissionKind)) == Bit(permissionKind);
    }

    public class RoleDefinitionBindingCollection : IEnumerable<RoleDefinition>
    {
        readonly List<RoleDefinition> roles = new List<RoleDefinition>();
        /// <summary>
        /// The context argument is ignored; the collection is a plain local list filled by Add,
        /// unlike the client library's collection, which belongs to the context.
        /// </summary>
        public RoleDefinitionBindingCollection(ClientContext context) { }
        public void Add(RoleDefinition roleDefinition) => roles.Add(roleDefinition);
        public IEnumerator<RoleDefinition> GetEnumerator() => roles.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SecurableObject : ClientObject
    {
        internal SecurableObject(ClientContext context, Func<object> find) : base(context, find) { }
        public RoleAssignmentCollection RoleAssignments => Child(() => new RoleAssignmentCollection(Context, () => Server));
        public virtual void BreakRoleInheritance(bool copyRoleAssignments, bool clearSubscopes) => Do(() => Model<M.Securable>().BreakRoleInheritance(copyRoleAssignments, clearSubscopes));
    }

    public class Site : ClientObject
    {
        internal Site(ClientContext context, Func<object> find) : base(context, find) { }
        public Web RootWeb => Child(() => Make<Web>(() => Model<M.Site>().RootWeb));
    }

    public class Web : SecurableObject
    {
        internal Web(ClientContext context, Func<object> find) : base(context, find) { }
        M.Web Farm => Model<M.Web>();
        public Guid Id => Get<Guid>();
        public string Title { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public uint Language => Get<uint>();
        public string ServerRelativeUrl => Get<string>();
        public DateTime Created => Get<DateTime>();
        public WebCollection Webs => Child(() => new WebCollection(Context, () => Server));
        public ListCollection Lists => Child(() => new ListCollection(Context, () => Server));
        public Folder RootFolder => Child(() => Make<Folder>(() => Farm.RootFolder));
        public GroupCollection SiteGroups => Child(() => new GroupCollection(Context, () => Farm.Site));
        public RoleDefinitionCollection RoleDefinitions => Child(() => new RoleDefinitionCollection(Context, () => Farm.Site));
        public Workflow.WorkflowAssociationCollection WorkflowAssociations => Child(() => new Workflow.WorkflowAssociationCollection(Context, () => Server, web => ((M.Web)web).WorkflowAssociations));
        public File GetFileByServerRelativeUrl(string serverRelativeUrl) => Make<File>(() => Farm.GetFile(serverRelativeUrl));
        public Folder GetFolderByServerRelativeUrl(string serverRelativeUrl) => Make<Folder>(() => Farm.GetFolder(serverRelativeUrl));
        public User EnsureUser(string logonName) => Queue(Make<User>(() => Farm.Site.EnsureUser(logonName)));

        public WebTemplateCollection GetAvailableWebTemplates(uint lcid, bool doIncludeCrossLanguage) =>
            new WebTemplateCollection(Context, () => Server, _ => M.Farm.Templates.Where(t => doIncludeCrossLanguage || t.Lcid == lcid));
    }

    public class WebCollection : ClientObjectCollection<Web>
    {
        internal WebCollection(ClientContext context, Func<object> web) : base(context, web, w => ((M.Web)w).Webs) { }

        public Web Add(WebCreationInformation parameters) => Queue(Make<Web>(() => Model<M.Web>().AddWeb(parameters.Url, parameters.Title, parameters.Description,
            parameters.Language, parameters.WebTemplate, parameters.UseSamePermissionsAsParentSite)));
    }

    public class WebTemplate : ClientObject
    {
        internal WebTemplate(ClientContext context, Func<object> find) : base(context, find) { }
        public string Name => Get<string>();
        public string Title => Get<string>();
        public string Description => Get<string>();
    }

    public class WebTemplateCollection : ClientObjectCollection<WebTemplate>
    {
        internal WebTemplateCollection(ClientContext context, Func<object> web, Func<object, IEnumerable> templates) : base(context, web, templates) { }
    }

    public class List : SecurableObject
    {
        internal List(ClientContext context, Func<object> find) : base(context, find) { }
        public Guid Id => Get<Guid>();
        public string Title { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public DateTime Created => Get<DateTime>();
        public DateTime LastItemModifiedDate => Get<DateTime>();
        public string ParentWebUrl => Get<string>();
        public int BaseTemplate => Get<int>();
        public BaseType BaseType => Get<BaseType>();
        public int ItemCount => Get<int>();
        public bool OnQuickLaunch { get => Get<bool>(); set => Set(value); }
        public bool EnableAttachments { get => Get<bool>(); set => Set(value); }
        public bool EnableFolderCreation { get => Get<bool>(); set => Set(value); }
        public bool EnableVersioning { get => Get<bool>(); set => Set(value); }
        public FieldCollection Fields => Child(() => new FieldCollection(Context, () => Server));
        public ViewCollection Views => Child(() => new ViewCollection(Context, () => Server));
        public Folder RootFolder => Child(() => Make<Folder>(() => Model<M.List>().RootFolder));
        public Workflow.WorkflowAssociationCollection WorkflowAssociations => Child(() => new Workflow.WorkflowAssociationCollection(Context, () => Server, list => ((M.List)list).WorkflowAssociations));
        public ListItemCollection GetItems(CamlQuery query) => new ListItemCollection(Context, () => Server, query);
        public ListItem GetItemById(int id) => Make<ListItem>(() => Model<M.List>().GetItem(id));

        public ListItem GetItemById(string id) => Make<ListItem>(() =>
            Model<M.List>().GetItem(int.TryParse(id, out var number) ? number : throw M.FarmException.Argument($"'{id}' is not an item id.")));

        /// <summary>The item is made when it is first updated.</summary>
        public ListItem AddItem(ListItemCreationInformation parameters) => Make<ListItem>(() =>
            Model<M.List>().AddItem(parameters.FolderUrl, parameters.UnderlyingObjectType == FileSystemObjectType.Folder, parameters.LeafName));
    }

    public class ListCollection : ClientObjectCollection<List>
    {
        internal ListCollection(ClientContext context, Func<object> web) : base(context, web, w => ((M.Web)w).Lists) { }
        public List GetByTitle(string title) => Make<List>(() => Model<M.Web>().GetList(title));

        public List Add(ListCreationInformation parameters) => Queue(Make<List>(() => Model<M.Web>().AddList(parameters.Title, parameters.Description,
            parameters.TemplateType, null, parameters.QuickLaunchOption != QuickLaunchOptions.Off)));
    }

    public class Field : ClientObject
    {
        internal Field(ClientContext context, Func<object> find) : base(context, find) { }
        public string InternalName => Get<string>();
        public string Title => Get<string>();
        public string TypeAsString => Get<string>();
        public bool Required => Get<bool>();
        public bool ReadOnlyField => Get<bool>();
        public bool Hidden => Get<bool>();
    }

    public class FieldCollection : ClientObjectCollection<Field>
    {
        internal FieldCollection(ClientContext context, Func<object> list) : base(context, list, l => ((M.List)l).Fields) { }

        /// <summary>
        /// Of the options, only AddFieldToDefaultView is read; other flags such as
        /// AddFieldInternalNameHint or AddToDefaultContentType are ignored here, though the client
        /// library acts on them.
        /// </summary>
        public Field AddFieldAsXml(string schemaXml, bool addToDefaultView, AddFieldOptions options) =>
            Queue(Make<Field>(() => Model<M.List>().AddField(schemaXml, addToDefaultView || options.HasFlag(AddFieldOptions.AddFieldToDefaultView))));

        public Field GetByTitle(string title) => Find<M.Field>(f => M.Node.Same(f.Title, title), () => M.FarmException.Argument($"Column '{title}' does not exist. It may have been deleted by another user."));
    }

    public class ListItem : SecurableObject
    {
        internal ListItem(ClientContext context, Func<object> find) : base(context, find) { }
        internal string[] ViewFields;

        /// <summary>
        /// Reading a user field through this indexer or FieldValues gives a plain FieldLookupValue,
        /// whereas the client library gives its subclass FieldUserValue, so code expecting that
        /// subclass gets the base type instead.
        /// </summary>
        public object this[string fieldName]
        {
            get => Pending.TryGetValue(fieldName, out var value) ? value : FieldValues.TryGetValue(fieldName, out value) ? value : null;
            set => Pending[fieldName] = value;
        }

        /// <summary>The values by internal name (those of the query's ViewFields, when it had some); users read as FieldLookupValue.</summary>
        public Dictionary<string, object> FieldValues => ((M.Item)Retrieved).FieldValues.Where(v => ViewFields == null || ViewFields.Contains(v.Key))
            .ToDictionary(v => v.Key, v => v.Value is M.User user ? new FieldLookupValue { LookupId = user.Id, LookupValue = user.Title } : v.Value);

        public AttachmentCollection AttachmentFiles => Child(() => new AttachmentCollection(Context, () => Server));
    }

    public class ListItemCollection : ClientObjectCollection<ListItem>
    {
        readonly string viewXml, folderUrl, pagingInfo;

        internal ListItemCollection(ClientContext context, Func<object> list, CamlQuery query) : base(context, list, null)
        {
            viewXml = query?.ViewXml;
            folderUrl = query?.FolderServerRelativeUrl;
            pagingInfo = query?.ListItemCollectionPosition?.PagingInfo;
        }

        public ListItemCollectionPosition ListItemCollectionPosition { get; private set; }

        internal override void Fill()
        {
            var items = M.Caml.Query(Model<M.List>(), viewXml, folderUrl, pagingInfo, out var next, out var viewFields);
            ListItemCollectionPosition = next == null ? null : new ListItemCollectionPosition { PagingInfo = next };
            Keep(items.Select(item =>
            {
                var listItem = Wrap(item);
                listItem.ViewFields = viewFields;
                return listItem;
            }).ToList());
        }
    }

    public class Folder : ClientObject
    {
        internal Folder(ClientContext context, Func<object> find) : base(context, find) { }
        public string ServerRelativeUrl => Get<string>();
        public FolderCollection Folders => Child(() => new FolderCollection(Context, () => Server));
        public FileCollection Files => Child(() => new FileCollection(Context, () => Server));
        public ListItem ListItemAllFields => Child(() => Make<ListItem>(() => Model<M.Folder>().Item));
    }

    public class FolderCollection : ClientObjectCollection<Folder>
    {
        internal FolderCollection(ClientContext context, Func<object> folder) : base(context, folder, f => ((M.Folder)f).Folders) { }
        public Folder Add(string url) => Queue(Make<Folder>(() => Model<M.Folder>().AddFolder(url)));
        public Folder GetByUrl(string url) => Find<M.Folder>(f => M.Node.Same(f.Name, url.TrimEnd('/')), M.FarmException.NotFound);
    }

    public class File : ClientObject
    {
        internal File(ClientContext context, Func<object> find) : base(context, find) { }
        M.File Farm => Model<M.File>();
        public bool Exists => Get<bool>();
        public string Name => Get<string>();
        public string ServerRelativeUrl => Get<string>();
        public DateTime TimeCreated => Get<DateTime>();
        public DateTime TimeLastModified => Get<DateTime>();
        public ListItem ListItemAllFields => Child(() => Make<ListItem>(() => Farm.Item));
        public ClientResult<Stream> OpenBinaryStream() => Result<Stream>(() => new MemoryStream(Farm.Bytes, false));
        /// <summary>
        /// The checkInType argument is ignored and every check-in is handled alike, whereas the
        /// client library makes a minor, major or overwrite check-in as the type says.
        /// </summary>
        public void CheckIn(string comment, CheckinType checkInType) => Do(() => Farm.CheckIn(comment));
        public void CheckOut() => Do(() => Farm.CheckOut());
        public void UndoCheckOut() => Do(() => Farm.UndoCheckOut());
        public void CopyTo(string strNewUrl, bool bOverWrite) => Do(() => Farm.CopyTo(strNewUrl, bOverWrite));
        /// <summary>
        /// Only the Overwrite flag is passed on; AllowBrokenThickets and BypassApprovePermission
        /// have no effect here, unlike in the client library.
        /// </summary>
        public void MoveTo(string newUrl, MoveOperations flags) => Do(() => Farm.MoveTo(newUrl, flags.HasFlag(MoveOperations.Overwrite)));

        /// <summary>Downloads the file with a GET of its URL.</summary>
        public static FileInformation OpenBinaryDirect(ClientContext context, string serverRelativeUrl)
        {
            using (var response = context.Send("GET", serverRelativeUrl, null))
                return new FileInformation(new MemoryStream(ReadAll(response.GetResponseStream()), false));
        }

        /// <summary>Uploads the file with a PUT of its URL.</summary>
        public static void SaveBinaryDirect(ClientContext context, string serverRelativeUrl, Stream stream, bool overwriteIfExists) =>
            context.Send("PUT", serverRelativeUrl, ReadAll(stream), overwriteIfExists ? "T" : "F").Close();

        internal static byte[] ReadAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }

    public class FileCollection : ClientObjectCollection<File>
    {
        internal FileCollection(ClientContext context, Func<object> folder) : base(context, folder, f => ((M.Folder)f).Files) { }

        /// <summary>Url is a name in this folder, or a server-relative or absolute URL.</summary>
        public File Add(FileCreationInformation parameters)
        {
            var bytes = parameters.Bytes;
            return Queue(Make<File>(() => parameters.Url.Contains("/")
                ? Model<M.Folder>().Web.SaveFile(parameters.Url, bytes, parameters.Overwrite)
                : Model<M.Folder>().AddFile(parameters.Url, bytes, parameters.Overwrite)));
        }

    }

    public class Attachment : ClientObject
    {
        internal Attachment(ClientContext context, Func<object> find) : base(context, find) { }
    }

    public class AttachmentCollection : ClientObjectCollection<Attachment>
    {
        internal AttachmentCollection(ClientContext context, Func<object> item) : base(context, item, i => ((M.Item)i).Attachments) { }

        public Attachment Add(AttachmentCreationInformation attachmentCreationInformation)
        {
            var bytes = File.ReadAll(attachmentCreationInformation.ContentStream);
            return Queue(Make<Attachment>(() => Model<M.Item>().AddAttachment(attachmentCreationInformation.FileName, bytes)));
        }
    }

    public class View : ClientObject
    {
        internal View(ClientContext context, Func<object> find) : base(context, find) { }
        public Guid Id => Get<Guid>();
        public string Title { get => Get<string>(); set => Set(value); }
        public bool DefaultView { get => Get<bool>(); set => Set(value); }
        public uint RowLimit { get => Get<uint>(); set => Set((int)value); }
        public ViewScope Scope => Get<ViewScope>();
        public string ViewQuery { get => Get<string>(); set => Set(value); }
        public string ViewType => Get<string>();
        public ViewFieldCollection ViewFields => Child(() => new ViewFieldCollection(Context, () => Server));
    }

    public class ViewCollection : ClientObjectCollection<View>
    {
        internal ViewCollection(ClientContext context, Func<object> list) : base(context, list, l => ((M.List)l).Views) { }
        public View GetByTitle(string strTitle) => Find<M.View>(v => M.Node.Same(v.Title, strTitle), () => M.FarmException.Argument("The specified view is invalid."));

        public View Add(ViewCreationInformation parameters) => Queue(Make<View>(() => Model<M.List>().AddView(parameters.Title,
            parameters.ViewTypeKind == ViewType.None ? "HTML" : parameters.ViewTypeKind.ToString().ToUpperInvariant(),
            (int)parameters.RowLimit, parameters.Query, parameters.ViewFields, parameters.SetAsDefaultView)));
    }

    /// <summary>The field names of a view; changes apply at ExecuteQuery.</summary>
    public class ViewFieldCollection : ClientObject, IEnumerable<string>
    {
        List<string> names;
        internal ViewFieldCollection(ClientContext context, Func<object> view) : base(context, view) { }
        public int Count => (names ?? throw new PropertyOrFieldNotInitializedException()).Count;
        internal override void Fill() => names = Model<M.View>().ViewFields.ToList();
        public void RemoveAll() => Change(_ => new List<string>());
        public void Add(string strField) => Change(fields => fields.Concat(new[] { strField }).ToList());
        void Change(Func<List<string>, List<string>> change) => Do(() => Model<M.View>().Update(new Dictionary<string, object> { ["ViewFields"] = change(Model<M.View>().ViewFields) }));
        public IEnumerator<string> GetEnumerator() => (names ?? throw new PropertyOrFieldNotInitializedException()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Principal : ClientObject
    {
        internal Principal(ClientContext context, Func<object> find) : base(context, find) { }
        public int Id => Get<int>();
        public string Title { get => Get<string>(); set => Set(value); }
        public string LoginName => Get<string>();
    }

    public class User : Principal
    {
        internal User(ClientContext context, Func<object> find) : base(context, find) { }
        public string Email => Get<string>();
    }

    public class Group : Principal
    {
        internal Group(ClientContext context, Func<object> find) : base(context, find) { }
        public string Description { get => Get<string>(); set => Set(value); }
        public string OwnerTitle => Get<string>();
        public UserCollection Users => Child(() => new UserCollection(Context, () => Server, group => ((M.Group)group).Users));
    }

    public class UserCollection : ClientObjectCollection<User>
    {
        internal UserCollection(ClientContext context, Func<object> owner, Func<object, IEnumerable> users) : base(context, owner, users) { }
        static Exception Missing() => M.FarmException.Argument("User cannot be found.");
        public User GetByLoginName(string loginName) => Find<M.User>(u => M.Node.Same(u.LoginName, loginName), Missing);
        public User GetByEmail(string emailAddress) => Find<M.User>(u => M.Node.Same(u.Email, emailAddress), Missing);
        public User GetById(int id) => Find<M.User>(u => u.Id == id, Missing);

        /// <summary>Adds the user (made a site user first) to the group.</summary>
        public User Add(UserCreationInformation parameters) => Queue(Make<User>(() =>
        {
            var group = Model<M.Group>();
            var user = group.Site.EnsureUser(parameters.LoginName, parameters.Title, parameters.Email);
            group.AddUser(user);
            return user;
        }));

        public void Remove(User user) => Do(() => Model<M.Group>().RemoveUser(user.Model<M.User>()));
    }

    public class GroupCollection : ClientObjectCollection<Group>
    {
        internal GroupCollection(ClientContext context, Func<object> site) : base(context, site, s => ((M.Site)s).Groups) { }
        public Group GetById(int id) => Find<M.Group>(g => g.Id == id, () => M.FarmException.Argument("Group cannot be found."));
        public Group Add(GroupCreationInformation parameters) => Queue(Make<Group>(() => Model<M.Site>().AddGroup(parameters.Title, parameters.Description)));
        public void Remove(Group group) => Do(() => group.Model<M.Group>().Delete());
    }

    public class RoleDefinition : ClientObject
    {
        internal RoleDefinition(ClientContext context, Func<object> find) : base(context, find) { }
        public string Name { get => Get<string>(); set => Set(value); }
        public string Description { get => Get<string>(); set => Set(value); }
        public int Order { get => Get<int>(); set => Set(value); }
        public RoleType RoleTypeKind => Get<RoleType>();
        public BasePermissions BasePermissions { get => new BasePermissions { Mask = Get<ulong>() }; set => Set(value.Mask); }
    }

    public class RoleDefinitionCollection : ClientObjectCollection<RoleDefinition>
    {
        internal RoleDefinitionCollection(ClientContext context, Func<object> site) : base(context, site, s => ((M.Site)s).RoleDefinitions) { }
        static Exception Missing() => M.FarmException.Argument("The permission level cannot be found.");
        public RoleDefinition GetByName(string name) => Find<M.RoleDefinition>(r => M.Node.Same(r.Name, name), Missing);

        public RoleDefinition Add(RoleDefinitionCreationInformation parameters) => Queue(Make<RoleDefinition>(() =>
            Model<M.Site>().AddRoleDefinition(parameters.Name, parameters.Description, parameters.BasePermissions?.Mask ?? 0, parameters.Order)));
    }

    public class RoleAssignment : ClientObject
    {
        internal RoleAssignment(ClientContext context, Func<object> find) : base(context, find) { }
    }

    public class RoleAssignmentCollection : ClientObjectCollection<RoleAssignment>
    {
        internal RoleAssignmentCollection(ClientContext context, Func<object> securable) : base(context, securable, s => ((M.Securable)s).RoleAssignments) { }
        public RoleAssignment GetByPrincipal(Principal principalToFind) => Make<RoleAssignment>(() => Model<M.Securable>().GetRoleAssignment(principalToFind.Model<M.Principal>()));

        public RoleAssignment Add(Principal principal, RoleDefinitionBindingCollection roleBindings) => Queue(Make<RoleAssignment>(() =>
            Model<M.Securable>().AddRoleAssignment(principal.Model<M.Principal>(), roleBindings.Select(r => r.Model<M.RoleDefinition>()))));
    }
}
