/*
 * Alert delivery channels, email or SMS, each bound by EnumMarkup to a lowercase parameter string,
 * with explicit values 0 and 1.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UserAlertDelivery
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "email")]
        Email = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "sms")]
        SMS = 1,
    }
}
