/*
 * Delivery choices for updates, with DoesNotMatter added at 0 ahead of email and SMS. Compared
 * with UserAlertDelivery, email moves from 0 to 1 and SMS from 1 to 2.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UserAlertUpdateDelivery
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "doesnotmatter")]
        DoesNotMatter = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "email")]
        Email = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "sms")]
        SMS = 2,
    }
}
