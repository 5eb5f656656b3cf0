// SharePoint stand-in, written for this project; it is not Microsoft's SharePoint. A user's alert
// in the farm's model: kept in User.Alerts, so it is backed up and restored with its site, and
// changed through its methods, so Farm.Changed sees each change.
using System;
using Microsoft.SharePoint;

namespace SharePointStandIn
{
    /// <summary>A user's alert on a list, or on one item of it.</summary>
    [Serializable]
    public class Alert : Node
    {
        internal Alert(User user) { User = user; }
        public User User { get; }
        public override Farm Farm => User.Farm;
        public Guid Id { get; } = Guid.NewGuid();
        public string Title { get; set; }
        public List List { get; set; }
        public Item Item { get; set; }
        public SPAlertDeliveryChannels DeliveryChannels { get; set; }
        public SPEventType EventType { get; set; }
        public SPAlertFrequency Frequency { get; set; }

        /// <summary>Saves the alert's settings; a new alert joins its user's alerts.</summary>
        public void Save()
        {
            if (User.Alerts.Contains(this))
            {
                Changed("Update");
                return;
            }
            User.Alerts.Add(this);
            Changed("Create");
        }

        public override void Delete()
        {
            User.Alerts.Remove(this);
            Changed("Delete");
        }
    }
}
