// SharePoint stand-in, written for this project; it is not Microsoft's SharePoint. The farm's
// model: site collections, webs, lists, fields, items, folders and files, users and groups, role
// definitions and assignments, views and workflows. Every change goes through a method here that
// ends in Changed(...), so Farm.Changed sees each change whichever API made it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SharePointStandIn
{
    /// <summary>An error of the farm; each API shows it in its own way (the client as ServerException).</summary>
    public class FarmException : Exception
    {
        public const string FileNotFound = "System.IO.FileNotFoundException";

        public FarmException(string message, string typeName = "Microsoft.SharePoint.SPException", int code = -2146232832) : base(message)
        {
            TypeName = typeName;
            Code = code;
        }

        public string TypeName { get; }
        public int Code { get; }
        internal static FarmException NotFound() => new FarmException("File Not Found.", FileNotFound, -2147024894);
        internal static FarmException Argument(string message) => new FarmException(message, "System.ArgumentException", -2147024809);
    }

    public class WebTemplate
    {
        internal WebTemplate(string name, string title, string description) { Name = name; Title = title; Description = description; }
        public string Name { get; }
        public string Title { get; }
        public string Description { get; }
        /// <summary>
        /// Lcid is fixed at 1033 for every template in this stub, unlike SharePoint, where a web
        /// template reports the locale it was installed for.
        /// </summary>
        public int Lcid => 1033;
    }

    [Serializable]
    public abstract class Node
    {
        public abstract Farm Farm { get; }

        /// <summary>Sets the named public properties and records one change.</summary>
        public virtual void Update(IDictionary<string, object> values)
        {
            foreach (var value in values)
            {
                var property = GetType().GetProperty(value.Key);
                if (property?.SetMethod?.IsPublic != true) throw FarmException.Argument($"The property '{value.Key}' cannot be set.");
                property.SetValue(this, value.Value == null || property.PropertyType.IsInstanceOfType(value.Value)
                    ? value.Value : Convert.ChangeType(value.Value, property.PropertyType, CultureInfo.InvariantCulture));
            }
            Changed("Update");
        }

        public virtual void Delete() => throw new FarmException("This object cannot be deleted.");
        internal void Changed(string change) => Farm.OnChanged(this, change);
        internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        internal static DateTime Now => DateTime.UtcNow;

        internal static XElement Xml(string text)
        {
            try { return XElement.Parse(text); }
            catch (System.Xml.XmlException e) { throw new FarmException(e.Message); }
        }
    }

    /// <summary>A site collection: its webs, users, groups and role definitions.</summary>
    [Serializable]
    public class Site : Node
    {
        [NonSerialized] Farm farm;
        int lastPrincipalId, lastRoleId = 1073741824;

        internal Site(Farm farm, string url)
        {
            this.farm = farm;
            EnsureUser(farm.Account).IsSiteAdmin = true;
            ulong Bits(params int[] kinds) => kinds.Aggregate(0UL, (mask, kind) => mask | 1UL << kind - 1);
            var read = Bits(1, 6, 7, 13, 17, 18, 23, 28, 37, 38, 40);
            var contribute = read | Bits(2, 3, 4, 8, 10, 27, 29, 30, 41);
            var full = AddRoleDefinition("Full Control", "Has full control.", ulong.MaxValue >> 1, 1, 5);
            AddRoleDefinition("Design", "Can view, add, update, delete, approve, and customize.", contribute | Bits(5, 9, 12, 19, 20, 21), 32, 4);
            var edit = AddRoleDefinition("Edit", "Can add, edit and delete lists; can view, add, update and delete list items and documents.", contribute | Bits(12), 48, 6);
            AddRoleDefinition("Contribute", "Can view, add, update, and delete list items and documents.", contribute, 64, 3);
            var reader = AddRoleDefinition("Read", "Can view pages and list items and download documents.", read, 128, 2);
            RootWeb = new Web(this, null, url, "Team Site", "STS#0", 1033);
            var owners = AddGroup(RootWeb.Title + " Owners", "Use this group to grant people full control permissions to the SharePoint site.");
            var members = AddGroup(RootWeb.Title + " Members", "Use this group to grant people contribute permissions to the SharePoint site.");
            var visitors = AddGroup(RootWeb.Title + " Visitors", "Use this group to grant people read permissions to the SharePoint site.");
            foreach (var group in Groups) group.Owner = owners;
            owners.AddUser(CurrentUser);
            RootWeb.AddRoleAssignment(owners, new[] { full });
            RootWeb.AddRoleAssignment(members, new[] { edit });
            RootWeb.AddRoleAssignment(visitors, new[] { reader });
            var documents = RootWeb.GetList("Documents");
            RootWeb.Workflows.Add(new Workflow(RootWeb, "Site Review", "A SharePoint 2013 site workflow.", false, null));
            RootWeb.Workflows.Add(new Workflow(RootWeb, "Document Review", "A SharePoint 2013 workflow on Documents.", false, documents));
            RootWeb.Workflows.Add(new Workflow(RootWeb, "Site Notification", "A SharePoint 2010 site workflow.", true, null));
            RootWeb.Workflows.Add(new Workflow(RootWeb, "Document Notification", "A SharePoint 2010 workflow on Documents.", true, documents));
        }

        public override Farm Farm => farm;
        public Guid Id { get; } = Guid.NewGuid();
        public Web RootWeb { get; }
        public string ServerRelativeUrl => RootWeb.ServerRelativeUrl;
        public string Url => RootWeb.Url;
        public List<User> Users { get; } = new List<User>();
        public List<Group> Groups { get; } = new List<Group>();
        public List<RoleDefinition> RoleDefinitions { get; } = new List<RoleDefinition>();
        public IEnumerable<Web> AllWebs => new[] { RootWeb }.Concat(RootWeb.AllSubWebs);
        internal IEnumerable<Securable> Scopes => new Securable[] { RootWeb }.Concat(RootWeb.Descendants);
        /// <summary>The user the farm is changed by now (made a site user on first use).</summary>
        public User CurrentUser => EnsureUser(Farm.CurrentUser);

        /// <summary>
        /// This stub takes any non-blank login as a new user. It cuts the title from the text after
        /// the last backslash and takes the email from the login when that holds an @. SharePoint's
        /// EnsureUser instead resolves the login against the user directory, fills title and email
        /// from there, and throws when the user cannot be found.
        /// </summary>
        public User EnsureUser(string login, string title = null, string email = null)
        {
            if (string.IsNullOrWhiteSpace(login)) throw FarmException.Argument("The user name cannot be empty.");
            var user = Users.FirstOrDefault(u => Same(u.LoginName, login));
            if (user != null) return user;
            Users.Add(user = new User(this, ++lastPrincipalId, login, title, email));
            user.Changed("Create");
            return user;
        }

        public Group AddGroup(string title, string description)
        {
            if (string.IsNullOrWhiteSpace(title) || Groups.Any(g => Same(g.Title, title)) || Users.Any(u => Same(u.LoginName, title)))
                throw new FarmException("The specified name is already in use.", code: -2130575293);
            var group = new Group(this, ++lastPrincipalId, title, description, CurrentUser);
            Groups.Add(group);
            group.Changed("Create");
            return group;
        }

        public RoleDefinition AddRoleDefinition(string name, string description, ulong permissions, int order, int kind = 0)
        {
            if (string.IsNullOrWhiteSpace(name) || RoleDefinitions.Any(r => Same(r.Name, name)))
                throw new FarmException("The role definition name is already in use or not valid.", code: -2130575293);
            var role = new RoleDefinition(this, ++lastRoleId, name, description, permissions, order, kind);
            RoleDefinitions.Add(role);
            role.Changed("Create");
            return role;
        }

        public override void Delete()
        {
            Farm.Sites.Remove(this);
            Changed("Delete");
        }

        /// <summary>Adds a site read back from a backup to the farm at the given server-relative URL.</summary>
        internal void Attach(Farm farm, string url)
        {
            var old = ServerRelativeUrl;
            this.farm = farm;
            foreach (var web in AllWebs) web.ServerRelativeUrl = url + web.ServerRelativeUrl.Substring(old.Length);
            farm.Sites.Add(this);
            Changed("Restore");
        }
    }

    [Serializable]
    public abstract class Principal : Node
    {
        internal Principal(Site site, int id, string title) { Site = site; Id = id; Title = title; }
        public Site Site { get; }
        public override Farm Farm => Site.Farm;
        public int Id { get; }
        public string Title { get; set; }
        public abstract string LoginName { get; }
        internal void Forget() { foreach (var scope in Site.Scopes) scope.Forget(this); }
    }

    [Serializable]
    public class User : Principal
    {
        internal User(Site site, int id, string login, string title, string email)
            : base(site, id, string.IsNullOrEmpty(title) ? login.Substring(login.LastIndexOf('\\') + 1) : title)
        {
            LoginName = login;
            Email = email ?? (login.Contains("@") ? login : "");
        }

        public override string LoginName { get; }
        public string Email { get; set; }
        public bool IsSiteAdmin { get; set; }
        public IEnumerable<Group> Groups => Site.Groups.Where(g => g.Users.Contains(this));
        public List<Alert> Alerts { get; } = new List<Alert>();

        public override void Delete()
        {
            foreach (var group in Groups.ToList()) group.Users.Remove(this);
            Site.Users.Remove(this);
            Forget();
            Changed("Delete");
        }
    }

    [Serializable]
    public class Group : Principal
    {
        internal Group(Site site, int id, string title, string description, Principal owner) : base(site, id, title)
        {
            Description = description ?? "";
            Owner = owner;
        }

        public override string LoginName => Title;
        public string Description { get; set; }
        public Principal Owner { get; set; }
        public string OwnerTitle => Owner?.Title;
        public List<User> Users { get; } = new List<User>();

        public void AddUser(User user)
        {
            if (!Users.Contains(user)) Users.Add(user);
            Changed("AddUser");
        }

        public void RemoveUser(User user)
        {
            if (!Users.Remove(user)) throw FarmException.Argument("User cannot be found.");
            Changed("RemoveUser");
        }

        public override void Delete()
        {
            Site.Groups.Remove(this);
            Forget();
            Changed("Delete");
        }
    }

    /// <summary>A permission level. BasePermissions has bit (k - 1) set for each PermissionKind k.</summary>
    [Serializable]
    public class RoleDefinition : Node
    {
        internal RoleDefinition(Site site, int id, string name, string description, ulong permissions, int order, int kind)
        {
            Site = site; Id = id; Name = name; Description = description ?? ""; BasePermissions = permissions; Order = order; RoleTypeKind = kind;
        }

        public Site Site { get; }
        public override Farm Farm => Site.Farm;
        public int Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
        public int RoleTypeKind { get; }
        public ulong BasePermissions { get; set; }

        public override void Delete()
        {
            if (RoleTypeKind == 5) throw new FarmException("The Full Control permission level cannot be deleted.");
            Site.RoleDefinitions.Remove(this);
            foreach (var scope in Site.Scopes) scope.Forget(this);
            Changed("Delete");
        }
    }

    /// <summary>A principal's role definitions on an object; Scope is the object it was asked of.</summary>
    [Serializable]
    public class RoleAssignment : Node
    {
        internal RoleAssignment(Securable scope, Principal member, List<RoleDefinition> roles) { Scope = scope; Member = member; RoleDefinitionBindings = roles; }
        public Securable Scope { get; }
        public Principal Member { get; }
        public int PrincipalId => Member.Id;
        public List<RoleDefinition> RoleDefinitionBindings { get; }
        public override Farm Farm => Scope.Farm;
        public override void Delete() => Scope.RemoveRoleAssignment(Member);
    }

    /// <summary>A web, list or item: it has its own role assignments or shares its parent's.</summary>
    [Serializable]
    public abstract class Securable : Node
    {
        List<RoleAssignment> own;

        public abstract Securable ParentSecurable { get; }
        internal virtual IEnumerable<Securable> SubScopes => Enumerable.Empty<Securable>();
        internal IEnumerable<Securable> Descendants => SubScopes.SelectMany(s => new[] { s }.Concat(s.Descendants));
        public bool HasUniqueRoleAssignments => own != null;
        List<RoleAssignment> Effective => own ?? ParentSecurable.Effective;
        public IEnumerable<RoleAssignment> RoleAssignments => Effective.Select(a => new RoleAssignment(this, a.Member, a.RoleDefinitionBindings)).ToList();
        internal void MakeUnique() => own = new List<RoleAssignment>();

        public void BreakRoleInheritance(bool copyRoleAssignments, bool clearSubscopes)
        {
            if (own == null)
                own = copyRoleAssignments ? Effective.Select(a => new RoleAssignment(this, a.Member, a.RoleDefinitionBindings.ToList())).ToList() : new List<RoleAssignment>();
            if (clearSubscopes)
                foreach (var scope in Descendants) scope.own = null;
            Changed("BreakRoleInheritance");
        }

        public void ResetRoleInheritance()
        {
            if (ParentSecurable != null) own = null;
            Changed("ResetRoleInheritance");
        }

        public RoleAssignment GetRoleAssignment(Principal member) => RoleAssignments.FirstOrDefault(a => a.Member == member)
            ?? throw FarmException.Argument($"Can not find the principal with id: {member.Id}.");

        public RoleAssignment AddRoleAssignment(Principal member, IEnumerable<RoleDefinition> roles)
        {
            var assignment = Own().FirstOrDefault(a => a.Member == member);
            if (assignment == null) own.Add(assignment = new RoleAssignment(this, member, new List<RoleDefinition>()));
            assignment.RoleDefinitionBindings.AddRange(roles.Except(assignment.RoleDefinitionBindings).ToList());
            Changed("AddRoleAssignment");
            return assignment;
        }

        public void RemoveRoleAssignment(Principal member)
        {
            if (Own().RemoveAll(a => a.Member == member) == 0) throw FarmException.Argument($"Can not find the principal with id: {member.Id}.");
            Changed("RemoveRoleAssignment");
        }

        List<RoleAssignment> Own() => own ?? throw new FarmException("This operation is not allowed on an object that inherits permissions.");
        internal void Forget(Principal member) => own?.RemoveAll(a => a.Member == member);
        internal void Forget(RoleDefinition role) => own?.ForEach(a => a.RoleDefinitionBindings.Remove(role));
    }

    [Serializable]
    public class Web : Securable
    {
        internal Web(Site site, Web parent, string url, string title, string template, int language)
        {
            Site = site; ParentWeb = parent; ServerRelativeUrl = url; Title = title; WebTemplate = template; Language = language;
            RootFolder = new Folder(this, "");
            if (parent == null) MakeUnique();
            if (!Same(template, "STS#1")) AddList("Documents", "", 101, "Shared Documents");
        }

        public Site Site { get; }
        public Web ParentWeb { get; }
        public override Farm Farm => Site.Farm;
        public override Securable ParentSecurable => ParentWeb;
        internal override IEnumerable<Securable> SubScopes => Webs.Cast<Securable>().Concat(Lists);
        internal IEnumerable<Web> AllSubWebs => Webs.SelectMany(w => new[] { w }.Concat(w.AllSubWebs));
        public Guid Id { get; } = Guid.NewGuid();
        public string ServerRelativeUrl { get; internal set; }
        public string Url => Farm.Absolute(ServerRelativeUrl);
        public string Title { get; set; }
        public string Description { get; set; } = "";
        public int Language { get; }
        /// <summary>
        /// WebTemplate keeps the whole template name with its configuration, such as STS#0.
        /// SharePoint's SPWeb.WebTemplate gives only the part before the hash (STS) and keeps the
        /// configuration number in a separate property.
        /// </summary>
        public string WebTemplate { get; }
        public DateTime Created { get; } = Now;
        public Folder RootFolder { get; }
        public List<Web> Webs { get; } = new List<Web>();
        public List<List> Lists { get; } = new List<List>();
        /// <summary>SharePoint 2013 subscriptions and SharePoint 2010 associations of this web and its lists.</summary>
        public List<Workflow> Workflows { get; } = new List<Workflow>();
        public List<WorkflowInstance> WorkflowInstances { get; } = new List<WorkflowInstance>();
        public IEnumerable<Workflow> WorkflowAssociations => Workflows.Where(w => w.Is2010 && w.List == null);

        /// <summary>The server-relative path of an absolute, server-relative or web-relative URL.</summary>
        public string Path(string url) => Farm.ServerRelative(url == null || url.StartsWith("/") || Farm.IsHttp(url) ? url : Farm.Combine(ServerRelativeUrl, url));
        public Entry GetEntry(string url) => Farm.FindEntry(Path(url));
        /// <summary>
        /// In this stub a URL that names no folder throws a not-found FarmException. SharePoint's
        /// SPWeb.GetFolder instead returns a folder object whose Exists is false. GetFile below
        /// differs from SPWeb.GetFile in the same way.
        /// </summary>
        public Folder GetFolder(string url) => GetEntry(url) as Folder ?? throw FarmException.NotFound();
        public File GetFile(string url) => GetEntry(url) as File ?? throw FarmException.NotFound();

        public File SaveFile(string url, byte[] bytes, bool overwrite)
        {
            var path = Path(url);
            return GetFolder(path.Substring(0, path.LastIndexOf('/'))).AddFile(path.Substring(path.LastIndexOf('/') + 1), bytes, overwrite);
        }

        public List GetList(string title) => Lists.FirstOrDefault(l => Same(l.Title, title))
            ?? throw FarmException.Argument($"List '{title}' does not exist at site with URL '{Url}'.");

        public List AddList(string title, string description, int template, string url = null, bool onQuickLaunch = true)
        {
            if (string.IsNullOrWhiteSpace(title)) throw FarmException.Argument("The list title cannot be empty.");
            if (Lists.Any(l => Same(l.Title, title))) throw List.DuplicateTitle();
            var list = new List(this, title, description, template, url) { OnQuickLaunch = onQuickLaunch };
            Lists.Add(list);
            list.Changed("Create");
            return list;
        }

        public Web AddWeb(string leaf, string title, string description, int language, string template, bool inheritPermissions)
        {
            template = string.IsNullOrEmpty(template) ? "STS#0" : template;
            if (!Farm.Templates.Any(t => Same(t.Name, template))) throw FarmException.Argument($"The web template {template} is not available.");
            Folder.CheckName(leaf);
            var url = Farm.Combine(ServerRelativeUrl, leaf);
            if (Webs.Any(w => Same(w.ServerRelativeUrl, url)) || RootFolder.Child(leaf) != null)
                throw new FarmException($"The Web site address \"{url}\" is already in use.", code: -2147024713);
            var web = new Web(Site, this, url, title, template, language == 0 ? 1033 : language) { Description = description ?? "" };
            if (!inheritPermissions) web.BreakRoleInheritance(true, false);
            Webs.Add(web);
            web.Changed("Create");
            return web;
        }

        public override void Delete()
        {
            if (ParentWeb == null) throw new FarmException("The root web of a site collection cannot be deleted; delete the site collection.");
            if (Webs.Count > 0) throw new FarmException($"Error deleting Web site \"{ServerRelativeUrl}\".  You can't delete a site that has subsites.");
            ParentWeb.Webs.Remove(this);
            Changed("Delete");
        }

        /// <summary>Starts a workflow: a site one with itemId 0, a list one on that item of its list.</summary>
        public WorkflowInstance StartWorkflow(Workflow workflow, int itemId, IDictionary<string, object> parameters)
        {
            if ((workflow.List == null) != (itemId == 0))
                throw FarmException.Argument(workflow.List == null ? "A site workflow does not run on a list item." : "A list workflow runs on a list item.");
            var instance = new WorkflowInstance(workflow, workflow.List?.GetItem(itemId), parameters);
            WorkflowInstances.Add(instance);
            instance.Changed("Start");
            return instance;
        }
    }

    [Serializable]
    public class List : Securable
    {
        static readonly int[] LibraryTemplates = { 101, 109, 110, 111, 113, 114, 115, 116, 119, 121, 123, 130, 851 };

        // internal name, title, type, flags: r read-only, h hidden, d libraries only
        static readonly (string Name, string Title, string Type, string Flags)[] SystemFields =
        {
            ("ID", "ID", "Counter", "r"), ("Title", "Title", "Text", ""), ("Modified", "Modified", "DateTime", "r"),
            ("Created", "Created", "DateTime", "r"), ("Author", "Created By", "User", "r"), ("Editor", "Modified By", "User", "r"),
            ("FileLeafRef", "Name", "File", ""), ("FileDirRef", "Path", "Lookup", "rh"), ("FileRef", "URL Path", "Lookup", "rh"),
            ("FSObjType", "Item Type", "Lookup", "rh"), ("UniqueId", "Unique Id", "Lookup", "rh"), ("File_x0020_Size", "File Size", "Lookup", "rd"),
            ("Last_x0020_Modified", "Modified", "Lookup", "rh"), ("CheckoutUser", "Checked Out To", "User", "rd"), ("_CheckinComment", "Check In Comment", "Lookup", "rd"),
        };

        int lastId;
        string title;

        internal List(Web web, string title, string description, int template, string url)
        {
            Web = web; this.title = title; Description = description ?? ""; BaseTemplate = template;
            BaseType = LibraryTemplates.Contains(template) ? 1 : template == 102 ? 4 : template == 108 ? 3 : template == 1100 ? 5 : 0;
            var parent = IsLibrary ? web.RootFolder : web.RootFolder.Child("Lists") as Folder ?? web.RootFolder.NewFolder("Lists");
            RootFolder = parent.NewFolder(url ?? title);
            RootFolder.OwnList = this;
            if (!IsLibrary) RootFolder.NewFolder("Attachments").Hidden = true;
            EnableAttachments = !IsLibrary;
            EnableFolderCreation = IsLibrary;
            foreach (var f in SystemFields.Where(f => IsLibrary || !f.Flags.Contains("d")))
                Fields.Add(new Field(this, f.Name, f.Title, f.Type, f.Flags.Contains("r"), f.Flags.Contains("h") || !IsLibrary && f.Name == "FileLeafRef")
                    { FromBaseType = true, Required = !IsLibrary && f.Name == "Title" });
            AddView(IsLibrary ? "All Documents" : "All Items", "HTML", 30, "", IsLibrary ? new[] { "DocIcon", "LinkFilename", "Modified", "Editor" } : new[] { "LinkTitle" }, true);
        }

        public Web Web { get; }
        public override Farm Farm => Web.Farm;
        public override Securable ParentSecurable => Web;
        internal override IEnumerable<Securable> SubScopes => Items;
        public Guid Id { get; } = Guid.NewGuid();

        public string Title
        {
            get => title;
            set { if (Web.Lists.Any(l => l != this && Same(l.Title, value))) throw DuplicateTitle(); title = value; }
        }

        public string Description { get; set; }
        public int BaseTemplate { get; }
        public int BaseType { get; }
        public bool IsLibrary => BaseType == 1;
        public DateTime Created { get; } = Now;
        public DateTime LastItemModifiedDate { get; internal set; } = Now;
        public int ItemCount => Items.Count;
        public string ParentWebUrl => Web.ServerRelativeUrl;
        public bool OnQuickLaunch { get; set; }
        public bool EnableAttachments { get; set; }
        public bool EnableFolderCreation { get; set; }
        public bool EnableVersioning { get; set; }
        public Folder RootFolder { get; }
        public List<Field> Fields { get; } = new List<Field>();
        public List<Item> Items { get; } = new List<Item>();
        public List<View> Views { get; } = new List<View>();
        public View DefaultView { get; internal set; }
        public IEnumerable<Workflow> WorkflowAssociations => Web.Workflows.Where(w => w.Is2010 && w.List == this);

        internal static FarmException DuplicateTitle() => new FarmException("A list, survey, discussion board, or document library with the specified title already exists in this Web site.  Please choose another title.", code: -2130575342);

        /// <summary>A field by internal name, else by title.</summary>
        public Field FieldOf(string name) => Fields.FirstOrDefault(f => Same(f.InternalName, name)) ?? Fields.FirstOrDefault(f => Same(f.Title, name))
            ?? throw FarmException.Argument($"Column '{name}' does not exist. It may have been deleted by another user.");

        public Item GetItem(int id) => Items.FirstOrDefault(i => i.Id == id) ?? throw FarmException.Argument("Item does not exist. It may have been deleted by another user.");

        /// <summary>Adds an item (or, with isFolder, a folder named leafName) to the folder at folderUrl or the root folder.</summary>
        public Item AddItem(string folderUrl, bool isFolder, string leafName)
        {
            var folder = string.IsNullOrEmpty(folderUrl) ? RootFolder : Web.GetFolder(folderUrl);
            if (folder.List != this || folder.IsHidden) throw FarmException.Argument($"The folder {folder.ServerRelativeUrl} is not in the list {Title}.");
            if (isFolder) return folder.AddFolder(leafName, true).Item;
            if (IsLibrary) throw new FarmException("To add an item to a document library, use SPFileCollection.Add()");
            return NewItem(null, folder);
        }

        internal Item NewItem(Entry entry, Folder folder)
        {
            var item = new Item(this, ++lastId, entry, folder);
            Items.Add(item);
            if (entry != null) entry.Item = item;
            else (RootFolder.Child("Attachments") as Folder)?.NewFolder(item.Id.ToString(CultureInfo.InvariantCulture));
            LastItemModifiedDate = item.Created;
            item.Changed("Create");
            return item;
        }

        /// <summary>Adds a field from its schema, e.g. &lt;Field Type='Number' DisplayName='Amount' Name='Amount' Required='TRUE' /&gt;.</summary>
        public Field AddField(string schemaXml, bool addToDefaultView)
        {
            var xml = Xml(schemaXml);
            string Attribute(string name) => (string)xml.Attribute(name);
            var name = (Attribute("Name") ?? Attribute("StaticName") ?? Attribute("DisplayName"))?.Replace(" ", "_x0020_");
            if (string.IsNullOrEmpty(name)) throw FarmException.Argument("The field has no name.");
            if (Fields.Any(f => Same(f.InternalName, name))) throw new FarmException($"A duplicate field name \"{name}\" was found.");
            var field = new Field(this, name, Attribute("DisplayName") ?? name, Attribute("Type") ?? "Text", Same(Attribute("ReadOnly"), "TRUE"), Same(Attribute("Hidden"), "TRUE"))
            {
                Required = Same(Attribute("Required"), "TRUE"),
                Choices = xml.Descendants("CHOICE").Select(c => c.Value).ToArray(),
                SchemaXml = schemaXml,
            };
            Fields.Add(field);
            if (addToDefaultView) DefaultView?.ViewFields.Add(name);
            field.Changed("Create");
            return field;
        }

        public View AddView(string title, string viewType, int rowLimit, string query, IEnumerable<string> fields, bool makeDefault)
        {
            if (string.IsNullOrWhiteSpace(title)) throw FarmException.Argument("The view title cannot be empty.");
            var view = new View(this, title, viewType ?? "HTML", rowLimit, query, fields);
            Views.Add(view);
            if (makeDefault || DefaultView == null) DefaultView = view;
            view.Changed("Create");
            return view;
        }

        public override void Delete()
        {
            Web.Lists.Remove(this);
            RootFolder.Parent.Release(RootFolder);
            Changed("Delete");
        }
    }

    [Serializable]
    public class Field : Node
    {
        internal Field(List list, string name, string title, string type, bool readOnly, bool hidden)
        {
            List = list; InternalName = name; Title = title; TypeAsString = type; ReadOnlyField = readOnly; Hidden = hidden;
        }

        public List List { get; }
        public override Farm Farm => List.Farm;
        public Guid Id { get; } = Guid.NewGuid();
        public string InternalName { get; }
        public string StaticName => InternalName;
        public string Title { get; set; }
        public string TypeAsString { get; }
        public bool Required { get; set; }
        public bool ReadOnlyField { get; }
        public bool Hidden { get; }
        /// <summary>True for the fields every list has.</summary>
        public bool FromBaseType { get; internal set; }
        public string[] Choices { get; internal set; } = new string[0];
        public string SchemaXml { get; internal set; }

        /// <summary>A value as this field stores it: text as text, numbers as double, integers as int, dates as UTC DateTime, yes/no as bool.</summary>
        public object Parse(object value)
        {
            var text = value as string;
            if (value == null || text?.Length == 0) return null;
            try
            {
                switch (TypeAsString)
                {
                    case "Number":
                    case "Currency":
                        return text == null ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : double.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
                    case "Integer":
                    case "Counter":
                        return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    case "DateTime":
                        return value is DateTime date ? date.ToUniversalTime() : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    case "Boolean":
                        return value is bool flag ? flag : text == "1" || Same(text, "yes") || (text != "0" && !Same(text, "no") ? bool.Parse(text) : false);
                    default:
                        return value is string || TypeAsString == "User" || TypeAsString == "Lookup" ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            catch (FormatException)
            {
                throw new FarmException($"Invalid {TypeAsString} value for the field {Title}: {value}.");
            }
        }

        public override void Delete()
        {
            if (FromBaseType) throw new FarmException("You cannot delete this column.");
            List.Fields.Remove(this);
            foreach (var view in List.Views) view.ViewFields.Remove(InternalName);
            Changed("Delete");
        }
    }

    /// <summary>A list item; a folder's or file's item in a list has that entry.</summary>
    [Serializable]
    public class Item : Securable
    {
        readonly Folder folder;
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal Item(List list, int id, Entry entry, Folder folder)
        {
            List = list; Id = id; Entry = entry; this.folder = folder;
            Created = Modified = Now;
            Author = Editor = list.Web.Site.CurrentUser;
        }

        public List List { get; }
        public override Farm Farm => List.Farm;
        public override Securable ParentSecurable => List;
        public int Id { get; }
        public Guid UniqueId { get; } = Guid.NewGuid();
        public Entry Entry { get; }
        public Folder ParentFolder => Entry?.Parent ?? folder;
        public int FileSystemObjectType => Entry is Folder ? 1 : 0;
        public DateTime Created { get; }
        public DateTime Modified { get; private set; }
        public User Author { get; }
        public User Editor { get; private set; }
        public string FileLeafRef => Entry?.Name ?? Id + "_.000";
        public string FileRef => Farm.Combine(ParentFolder.ServerRelativeUrl, FileLeafRef);
        public Folder AttachmentFolder => (List.RootFolder.Child("Attachments") as Folder)?.Child(Id.ToString(CultureInfo.InvariantCulture)) as Folder;
        public IEnumerable<File> Attachments => AttachmentFolder?.Files ?? Enumerable.Empty<File>();
        /// <summary>Every field's value by internal name, in the list's field order.</summary>
        public Dictionary<string, object> FieldValues => List.Fields.ToDictionary(f => f.InternalName, f => this[f.InternalName]);

        /// <summary>A field's value (by internal name or title); the system fields are computed.</summary>
        public object this[string field]
        {
            get
            {
                var file = Entry as File;
                switch (field)
                {
                    case "ID": return Id;
                    case "Created": return Created;
                    case "Modified": return Modified;
                    case "Author": return Author;
                    case "Editor": return Editor;
                    case "FileLeafRef": return FileLeafRef;
                    case "FileDirRef": return ParentFolder.ServerRelativeUrl;
                    case "FileRef": return FileRef;
                    case "FSObjType": return FileSystemObjectType.ToString(CultureInfo.InvariantCulture);
                    case "UniqueId": return UniqueId;
                    case "File_x0020_Size": return file?.Length.ToString(CultureInfo.InvariantCulture);
                    case "Last_x0020_Modified": return (Entry?.TimeLastModified ?? Modified).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                    case "CheckoutUser": return file?.CheckedOutBy;
                    case "_CheckinComment": return file?.CheckInComment;
                }
                var name = List.FieldOf(field).InternalName;
                return name == field && values.TryGetValue(name, out var value) ? value : name == field ? null : this[name];
            }
        }

        /// <summary>Sets field values, each converted to its field's type; FileLeafRef renames the file or folder.</summary>
        public override void Update(IDictionary<string, object> changes)
        {
            foreach (var change in changes)
            {
                var field = List.FieldOf(change.Key);
                if (field.InternalName == "FileLeafRef" && Entry != null)
                    Entry.Rename(Convert.ToString(change.Value, CultureInfo.InvariantCulture));
                else if (field.ReadOnlyField || field.InternalName == "FileLeafRef")
                    throw new FarmException("Invalid data has been used to update the list item. The field you are trying to update may be read only.");
                else
                    values[field.InternalName] = field.Parse(change.Value);
            }
            Touch();
            Changed("Update");
        }

        internal void Touch()
        {
            Modified = Now;
            Editor = List.Web.Site.CurrentUser;
            List.LastItemModifiedDate = Modified;
        }

        internal Item CopyValues(Item from)
        {
            foreach (var field in List.Fields.Where(f => !f.ReadOnlyField && f.InternalName != "FileLeafRef"))
                if (from != null && from.values.TryGetValue(field.InternalName, out var value)) values[field.InternalName] = value;
            return this;
        }

        public File AddAttachment(string name, byte[] bytes)
        {
            if (!List.EnableAttachments || AttachmentFolder == null) throw new FarmException($"The list {List.Title} does not take attachments.");
            var file = AttachmentFolder.AddFile(name, bytes, false);
            Touch();
            return file;
        }

        public override void Delete()
        {
            if (Entry != null)
            {
                Entry.Delete();
                return;
            }
            Drop();
            Changed("Delete");
        }

        internal void Drop()
        {
            List.Items.Remove(this);
            AttachmentFolder?.Parent.Release(AttachmentFolder);
            List.LastItemModifiedDate = Now;
        }
    }

    /// <summary>A folder or file. Its URL follows from its parent's, so a move or rename moves everything under it.</summary>
    [Serializable]
    public abstract class Entry : Node
    {
        readonly Web web;

        internal Entry(Web web, string name) { this.web = web; Name = name; TimeCreated = TimeLastModified = Now; }
        public Web Web => Parent?.Web ?? web;
        public override Farm Farm => Web.Farm;
        public Folder Parent { get; internal set; }
        public string Name { get; private set; }
        public Item Item { get; internal set; }
        public DateTime TimeCreated { get; }
        public DateTime TimeLastModified { get; private set; }
        /// <summary>
        /// Exists is fixed at true in this stub, because GetFolder and GetFile throw rather than
        /// return an entry that is not there. In SharePoint, SPFile.Exists and SPFolder.Exists are
        /// false for objects fetched at a URL that holds nothing.
        /// </summary>
        public bool Exists => true;
        public string ServerRelativeUrl => Parent == null ? Web.ServerRelativeUrl : Farm.Combine(Parent.ServerRelativeUrl, Name);
        public virtual List List => Parent?.List;
        /// <summary>True when the entry is a list's folder or file (not a root folder nor attachments).</summary>
        internal bool Listed => Parent?.List != null && !Parent.IsHidden && !(this is Folder folder && folder.Hidden);
        public IEnumerable<Entry> Subtree => this is Folder f ? new Entry[] { this }.Concat(f.Folders.SelectMany(x => x.Subtree)).Concat(f.Files) : new[] { this };

        internal void Touch()
        {
            TimeLastModified = Now;
            Item?.Touch();
        }

        public void Rename(string name)
        {
            Folder.CheckName(name);
            if (Parent == null || this is Folder f && f.OwnList != null) throw new FarmException("This folder cannot be renamed.");
            if (Parent.Child(name) is Entry other && other != this) throw Taken(other);
            (this as File)?.CheckLock();
            Name = name;
            Touch();
            Changed("Rename");
        }

        /// <summary>Moves the entry to url; an existing target is replaced only with overwrite.</summary>
        public void MoveTo(string url, bool overwrite)
        {
            (this as File)?.CheckLock();
            var target = Target(url, overwrite, out var name);
            Parent.Release(this);
            Name = name;
            target.Hold(this);
            foreach (var entry in Subtree.ToList())
            {
                var list = entry.Listed ? entry.Parent.List : null;
                if (entry.Item?.List == list) continue;
                var old = entry.Item;
                old?.Drop();
                entry.Item = null;
                list?.NewItem(entry, entry.Parent).CopyValues(old);
            }
            Changed("Move");
        }

        /// <summary>The folder that url names this entry's new place in; clears an existing target on overwrite.</summary>
        internal Folder Target(string url, bool overwrite, out string name)
        {
            var path = Web.Path(url);
            var folder = Farm.FindEntry(path.Substring(0, path.LastIndexOf('/'))) as Folder ?? throw FarmException.NotFound();
            name = path.Substring(path.LastIndexOf('/') + 1);
            Folder.CheckName(name);
            if (this is Folder self && self.Subtree.Contains(folder)) throw FarmException.Argument("A folder cannot be moved into itself.");
            var existing = folder.Child(name);
            if (existing != null && existing != this)
            {
                if (!overwrite || existing is Folder) throw Taken(existing);
                existing.Delete();
            }
            return folder;
        }

        public override void Delete()
        {
            if (Parent == null || this is Folder f && f.OwnList != null) throw new FarmException("This folder cannot be deleted.");
            (this as File)?.CheckLock();
            Parent.Release(this);
            foreach (var entry in Subtree) entry.Item?.Drop();
            Changed("Delete");
        }

        internal static FarmException Taken(Entry entry) => new FarmException($"A file or folder with the name {entry.ServerRelativeUrl} already exists.", code: -2130575257);
    }

    [Serializable]
    public class Folder : Entry
    {
        internal Folder(Web web, string name) : base(web, name) { }
        internal List OwnList;
        internal bool Hidden;
        internal bool IsHidden => Hidden || (Parent?.IsHidden ?? false);
        public override List List => OwnList ?? base.List;
        public List<Folder> Folders { get; } = new List<Folder>();
        public List<File> Files { get; } = new List<File>();
        public int ItemCount => Folders.Count + Files.Count;

        public Entry Child(string name) => (Entry)Folders.FirstOrDefault(f => Same(f.Name, name)) ?? Files.FirstOrDefault(f => Same(f.Name, name));

        /// <summary>Adds a sub-folder (with its item in a list); an existing one is returned unless mustBeNew.</summary>
        public Folder AddFolder(string name, bool mustBeNew = false)
        {
            if (Child(name) is Folder existing && !mustBeNew) return existing;
            var folder = NewFolder(name);
            if (folder.Listed) List.NewItem(folder, this);
            folder.Changed("Create");
            return folder;
        }

        internal Folder NewFolder(string name)
        {
            CheckName(name);
            if (Child(name) is Entry existing) throw Taken(existing);
            var folder = new Folder(null, name);
            Hold(folder);
            return folder;
        }

        /// <summary>Adds a file (with its item in a library); an existing file is overwritten only with overwrite.</summary>
        public File AddFile(string name, byte[] bytes, bool overwrite)
        {
            CheckName(name);
            var existing = Child(name);
            if (existing is File old && overwrite)
            {
                old.SetContent(bytes);
                return old;
            }
            if (existing != null) throw Taken(existing);
            var file = new File(name, bytes, Web.Site.CurrentUser);
            Hold(file);
            if (file.Listed) List.NewItem(file, this);
            file.Changed("Create");
            return file;
        }

        internal void Hold(Entry entry)
        {
            if (entry is Folder folder) Folders.Add(folder);
            else Files.Add((File)entry);
            entry.Parent = this;
            Touch();
        }

        internal void Release(Entry entry)
        {
            if (entry is Folder folder) Folders.Remove(folder);
            else Files.Remove((File)entry);
            Touch();
        }

        internal static void CheckName(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny("\"*:<>?/\\|".ToCharArray()) >= 0)
                throw FarmException.Argument($"The name '{name}' is not valid for a file, folder or site.");
        }
    }

    [Serializable]
    public class File : Entry
    {
        internal File(string name, byte[] bytes, User author) : base(null, name) { Bytes = bytes; Author = ModifiedBy = author; }
        public byte[] Bytes { get; private set; }
        public long Length => Bytes.Length;
        public User Author { get; }
        public User ModifiedBy { get; private set; }
        public User CheckedOutBy { get; private set; }
        public string CheckInComment { get; private set; } = "";
        User Current => Web.Site.CurrentUser;

        public void SetContent(byte[] bytes)
        {
            CheckLock();
            Bytes = bytes;
            ModifiedBy = Current;
            Touch();
            Changed("Update");
        }

        public void CheckOut()
        {
            if (CheckedOutBy != null) throw new FarmException($"The file \"{ServerRelativeUrl}\" is checked out for editing by {CheckedOutBy.LoginName}.", code: -2130575306);
            CheckedOutBy = Current;
            Changed("CheckOut");
        }

        public void CheckIn(string comment)
        {
            CheckLock();
            if (CheckedOutBy == null) throw new FarmException($"The file \"{ServerRelativeUrl}\" is not checked out.", code: -2130575339);
            CheckedOutBy = null;
            CheckInComment = comment ?? "";
            Touch();
            Changed("CheckIn");
        }

        public void UndoCheckOut()
        {
            if (CheckedOutBy == null) throw new FarmException($"The file \"{ServerRelativeUrl}\" is not checked out.", code: -2130575339);
            CheckedOutBy = null;
            Changed("UndoCheckOut");
        }

        public File CopyTo(string url, bool overwrite)
        {
            var copy = Target(url, overwrite, out var name).AddFile(name, Bytes, overwrite);
            copy.Item?.CopyValues(Item);
            return copy;
        }

        internal void CheckLock()
        {
            if (CheckedOutBy != null && CheckedOutBy != Current)
                throw new FarmException($"The file \"{ServerRelativeUrl}\" is checked out for editing by {CheckedOutBy.LoginName}.", code: -2130575306);
        }
    }

    [Serializable]
    public class View : Node
    {
        internal View(List list, string title, string viewType, int rowLimit, string query, IEnumerable<string> fields)
        {
            List = list; Title = title; ViewType = viewType; RowLimit = rowLimit; ViewQuery = query ?? ""; ViewFields = (fields ?? new string[0]).ToList();
        }

        public List List { get; }
        public override Farm Farm => List.Farm;
        public Guid Id { get; } = Guid.NewGuid();
        public string Title { get; set; }
        public bool DefaultView { get => List.DefaultView == this; set { if (value) List.DefaultView = this; } }
        public int RowLimit { get; set; }
        public bool Paged { get; set; } = true;
        public int Scope { get; set; }
        public string ViewQuery { get; set; }
        public string ViewType { get; }
        public List<string> ViewFields { get; set; }

        /// <summary>Deleting the default view makes the first view left the default.</summary>
        public override void Delete()
        {
            List.Views.Remove(this);
            if (List.DefaultView == this) List.DefaultView = List.Views.FirstOrDefault();
            Changed("Delete");
        }
    }

    public enum WorkflowStatus { NotStarted, Started, Suspended, Canceling, Canceled, Terminated, Completed, NotSpecified, Invalid }

    /// <summary>A SharePoint 2013 workflow subscription or a SharePoint 2010 association, on a web or a list.</summary>
    [Serializable]
    public class Workflow : Node
    {
        internal Workflow(Web web, string name, string description, bool is2010, List list) { Web = web; Name = name; Description = description; Is2010 = is2010; List = list; }
        public Web Web { get; }
        public override Farm Farm => Web.Farm;
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Is2010 { get; }
        public List List { get; }
    }

    [Serializable]
    public class WorkflowInstance : Node
    {
        internal WorkflowInstance(Workflow workflow, Item item, IDictionary<string, object> parameters)
        {
            Workflow = workflow; Item = item; ItemId = item?.Id ?? 0;
            Properties = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
            InstanceCreated = LastUpdated = Now;
        }

        public Workflow Workflow { get; }
        public override Farm Farm => Workflow.Farm;
        public Guid Id { get; } = Guid.NewGuid();
        public Guid WorkflowSubscriptionId => Workflow.Id;
        public Item Item { get; }
        public int ItemId { get; }
        public WorkflowStatus Status { get; private set; } = WorkflowStatus.Started;
        public DateTime InstanceCreated { get; }
        public DateTime LastUpdated { get; private set; }
        public IDictionary<string, object> Properties { get; }

        public void Suspend() => Move("Suspend", WorkflowStatus.Suspended, WorkflowStatus.Started);
        public void Resume() => Move("Resume", WorkflowStatus.Started, WorkflowStatus.Suspended);
        public void Cancel() => Move("Cancel", WorkflowStatus.Canceled, WorkflowStatus.Started, WorkflowStatus.Suspended);
        public void Terminate() => Move("Terminate", WorkflowStatus.Terminated, WorkflowStatus.Started, WorkflowStatus.Suspended);

        void Move(string action, WorkflowStatus to, params WorkflowStatus[] from)
        {
            if (!from.Contains(Status))
                throw new FarmException($"The workflow instance {Id} is {Status}: {action} is not allowed.", "Microsoft.Workflow.Client.InvalidRequestException", -2146233088);
            Status = to;
            LastUpdated = Now;
            Changed(action);
        }
    }
}
