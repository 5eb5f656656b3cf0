// SharePoint stand-in, written for this project; it is not Microsoft's SharePoint. The server object
// model's sites over the in-memory farm (SharePointStandIn): a site collection opened by URL, its
// web, the web application with its site backup and restore, and the audit log that records every
// change of the farm (Farm.Start hooks SPAudit.Record to Farm.Changed). The server object model
// runs in the server's own process: no credentials, the process's account is the acting user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using M = SharePointStandIn;

namespace Microsoft.SharePoint
{
    public class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }

    internal static class Server
    {
        /// <summary>Works on the farm, alone, as the process's account; the farm's errors surface as SPException.</summary>
        internal static T AsProcess<T>(this M.Farm farm, Func<T> work)
        {
            try { return farm.Run(M.Farm.ProcessAccount, work); }
            catch (M.FarmException e) { throw new SPException(e.Message); }
        }

        internal static void AsProcess(this M.Farm farm, Action work) => farm.AsProcess(() => { work(); return 0; });
    }

    /// <summary>The site collection that holds a URL, and the web that the URL names.</summary>
    public sealed class SPSite : IDisposable
    {
        readonly M.Web web;

        /// <summary>Opens the site collection that holds requestUrl; no such site is a FileNotFoundException.</summary>
        public SPSite(string requestUrl)
        {
            var farm = M.Farm.Find(requestUrl);
            web = farm?.AsProcess(() => farm.FindWeb(requestUrl)) ?? throw new FileNotFoundException($"The site {requestUrl} could not be found.");
        }

        public string Url => web.Site.Url;
        public SPWebApplication WebApplication => new SPWebApplication(web.Farm);
        public SPAudit Audit => new SPAudit(web.Site);
        public SPWeb OpenWeb() => new SPWeb(this, web);
        public void Dispose() { }
    }

    public sealed class SPWeb : IDisposable
    {
        readonly M.Web web;

        internal SPWeb(SPSite site, M.Web web)
        {
            Site = site;
            this.web = web;
        }

        public SPSite Site { get; }
        public SPUserCollection SiteUsers => new SPUserCollection(web.Site);
        public SPListCollection Lists => new SPListCollection(web);
        public void Dispose() { }
    }

    /// <summary>The sites that one farm serves on its host and port.</summary>
    public sealed class SPWebApplication
    {
        readonly M.Farm farm;

        internal SPWebApplication(M.Farm farm) { this.farm = farm; }

        /// <summary>The web application that serves the URL's host and port; none is a FileNotFoundException.</summary>
        public static SPWebApplication Lookup(Uri requestUri) =>
            new SPWebApplication(M.Farm.Find(requestUri.AbsoluteUri) ?? throw new FileNotFoundException($"No web application serves {requestUri}."));

        public SPSiteCollection Sites => new SPSiteCollection(farm);
        public SPContentDatabaseCollection ContentDatabases => new SPContentDatabaseCollection(farm);
    }

    /// <summary>The web application's content databases: the stand-in keeps every site in one, WSS_Content.</summary>
    public sealed class SPContentDatabaseCollection
    {
        readonly M.Farm farm;

        internal SPContentDatabaseCollection(M.Farm farm) { this.farm = farm; }

        public SPContentDatabase this[string name] => M.Node.Same(name, "WSS_Content")
            ? new SPContentDatabase(farm) : throw new SPException($"The content database {name} does not exist.");
    }

    public sealed class SPContentDatabase
    {
        readonly M.Farm farm;

        internal SPContentDatabase(M.Farm farm) { this.farm = farm; }

        public SPSiteCollection Sites => new SPSiteCollection(farm);
    }

    /// <summary>Site collections, backed up to a file with all their content and restored from it.</summary>
    public sealed class SPSiteCollection
    {
        readonly M.Farm farm;

        internal SPSiteCollection(M.Farm farm) { this.farm = farm; }

        /// <summary>Writes the site collection at siteUrl to a file; an existing file is replaced only with overwrite.</summary>
        public void Backup(string siteUrl, string filename, bool overwrite) => farm.AsProcess(() =>
        {
            var site = farm.FindWeb(siteUrl)?.Site ?? throw new FileNotFoundException($"The site {siteUrl} could not be found.");
            using (var file = new FileStream(filename, overwrite ? FileMode.Create : FileMode.CreateNew))
                new BinaryFormatter().Serialize(file, site);
        });

        /// <summary>Adds the site collection in a backup file to the farm at siteUrl; an existing site there is replaced only with overwrite.</summary>
        public void Restore(string siteUrl, string filename, bool overwrite)
        {
            M.Site site;
            using (var file = File.OpenRead(filename))
                site = (M.Site)new BinaryFormatter().Deserialize(file);
            if (M.Farm.Find(siteUrl) != farm) throw new SPException($"{siteUrl} is not in this web application.");
            var path = M.Farm.ServerRelative(siteUrl);
            farm.AsProcess(() =>
            {
                var existing = farm.Sites.FirstOrDefault(s => M.Node.Same(s.ServerRelativeUrl, path));
                if (existing != null && !overwrite) throw new SPException($"Another site already exists at {siteUrl}.");
                existing?.Delete();
                site.Attach(farm, path);
            });
        }
    }

    /// <summary>A site collection's audit log.</summary>
    public sealed class SPAudit
    {
        static readonly ConditionalWeakTable<M.Site, List<SPAuditEntry>> logs = new ConditionalWeakTable<M.Site, List<SPAuditEntry>>();
        readonly M.Site site;

        internal SPAudit(M.Site site) { this.site = site; }

        public IList<SPAuditEntry> GetEntries()
        {
            var log = logs.GetOrCreateValue(site);
            lock (log) return log.ToList();
        }

        /// <summary>Records a change of the farm, whichever API made it, in its site collection's log.</summary>
        internal static void Record(object sender, M.FarmChange change)
        {
            var (site, location) = Where(change.Target);
            if (site == null) return;
            var log = logs.GetOrCreateValue(site);
            lock (log) log.Add(new SPAuditEntry(change.Time, change.User, change.Change, change.Target.GetType().Name, location));
        }

        /// <summary>The site collection and the server-relative URL of a changed object.</summary>
        static (M.Site, string) Where(M.Node node)
        {
            switch (node)
            {
                case M.Site site: return (site, site.RootWeb?.ServerRelativeUrl);
                case M.Principal principal: return Where(principal.Site);
                case M.RoleDefinition role: return Where(role.Site);
                case M.Web web: return (web.Site, web.ServerRelativeUrl);
                case M.List list: return (list.Web.Site, list.RootFolder.ServerRelativeUrl);
                case M.Item item: return (item.List.Web.Site, item.FileRef);
                case M.Entry entry: return (entry.Web.Site, entry.ServerRelativeUrl);
                case M.Field field: return Where(field.List);
                case M.View view: return Where(view.List);
                case M.RoleAssignment assignment: return Where(assignment.Scope);
                case M.Workflow workflow: return Where((M.Node)workflow.List ?? workflow.Web);
                case M.WorkflowInstance instance: return Where((M.Node)instance.Item ?? instance.Workflow);
                case M.Alert alert: return Where((M.Node)alert.Item ?? alert.List);
                default: return (null, null);
            }
        }
    }

    public sealed class SPAuditEntry
    {
        internal SPAuditEntry(DateTime occurred, string user, string change, string itemType, string location)
        {
            Occurred = occurred; UserLoginName = user; Event = change; ItemType = itemType; DocLocation = location;
        }

        public DateTime Occurred { get; }
        public string UserLoginName { get; }
        public string Event { get; }
        public string ItemType { get; }
        public string DocLocation { get; }
    }
}
