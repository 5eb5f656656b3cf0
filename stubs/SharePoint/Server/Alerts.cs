// SharePoint stand-in, written for this project; it is not Microsoft's SharePoint. The server object
// model's users, lists, items and user alerts over the in-memory farm (SharePointStandIn); an
// alert lives in the farm's model (Alert), saved by Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using M = SharePointStandIn;

namespace Microsoft.SharePoint
{
    public enum SPEventType { Add, Modify, Delete, Discussion, All }

    [Flags]
    public enum SPAlertDeliveryChannels { Email = 1, Sms = 2 }

    public enum SPAlertFrequency { Immediate, Daily, Weekly }

    /// <summary>The users of a site collection.</summary>
    public sealed class SPUserCollection
    {
        readonly M.Site site;

        internal SPUserCollection(M.Site site) { this.site = site; }

        public SPUser this[string loginName] => Find(u => M.Node.Same(u.LoginName, loginName));
        public SPUser GetByEmail(string emailAddress) => Find(u => M.Node.Same(u.Email, emailAddress));

        SPUser Find(Func<M.User, bool> match) =>
            new SPUser(site.Farm.AsProcess(() => site.Users.FirstOrDefault(match)) ?? throw new SPException("User cannot be found."));
    }

    public sealed class SPUser
    {
        readonly M.User user;

        internal SPUser(M.User user) { this.user = user; }

        public SPAlertCollection Alerts => new SPAlertCollection(user);
    }

    public sealed class SPAlertCollection : IEnumerable<SPAlert>
    {
        readonly M.User user;

        internal SPAlertCollection(M.User user) { this.user = user; }

        /// <summary>A new alert of the user, saved by its Update.</summary>
        public SPAlert Add() => new SPAlert(new M.Alert(user));
        public SPAlert this[Guid id] => new SPAlert(Find(id));
        public void Delete(Guid id) => user.Farm.AsProcess(() => Find(id).Delete());

        M.Alert Find(Guid id) => user.Farm.AsProcess(() => user.Alerts.FirstOrDefault(a => a.Id == id)) ?? throw new ArgumentException($"The alert {id} does not exist.");

        public IEnumerator<SPAlert> GetEnumerator() => user.Farm.AsProcess(() => user.Alerts.Select(a => new SPAlert(a)).ToList()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An alert on a list, or on an item of it; its settings take effect at Update.</summary>
    public sealed class SPAlert
    {
        readonly M.Alert alert;

        internal SPAlert(M.Alert alert) { this.alert = alert; }

        public Guid ID => alert.Id;
        public string Title { get => alert.Title; set => alert.Title = value; }
        public SPList List { get => new SPList(alert.List); set => alert.List = value.List; }
        public SPListItem Item { get => alert.Item == null ? null : new SPListItem(alert.Item); set => alert.Item = value?.Item; }
        public SPAlertDeliveryChannels DeliveryChannels { get => alert.DeliveryChannels; set => alert.DeliveryChannels = value; }
        public SPEventType EventType { get => alert.EventType; set => alert.EventType = value; }
        public SPAlertFrequency AlertFrequency { get => alert.Frequency; set => alert.Frequency = value; }
        public void Update() => alert.Farm.AsProcess(() => alert.Save());
    }

    public sealed class SPListCollection
    {
        readonly M.Web web;

        internal SPListCollection(M.Web web) { this.web = web; }

        /// <summary>The list with this title, or null.</summary>
        public SPList TryGetList(string listTitle)
        {
            var list = web.Farm.AsProcess(() => web.Lists.FirstOrDefault(l => M.Node.Same(l.Title, listTitle)));
            return list == null ? null : new SPList(list);
        }
    }

    public sealed class SPList
    {
        internal SPList(M.List list) { List = list; }
        internal M.List List { get; }
        public string Title => List.Title;
        public SPListItem GetItemById(int id) => new SPListItem(List.Farm.AsProcess(() => List.GetItem(id)));
    }

    public sealed class SPListItem
    {
        internal SPListItem(M.Item item) { Item = item; }
        internal M.Item Item { get; }
        public int ID => Item.Id;
    }
}
