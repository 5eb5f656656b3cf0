/*
 * Alert frequencies, immediate, daily or weekly, valued 0 to 2. UserAlertUpdateFrequency holds the
 * same three at 1 to 3, so an integer cannot be carried across unchanged.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UserAlertFrequency
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "immediate")]
        Immediate = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "daily")]
        Daily = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "weekly")]
        Weekly = 2,
    }
}
