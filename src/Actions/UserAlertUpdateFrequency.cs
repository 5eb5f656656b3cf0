/*
 * Frequency choices for updates, with DoesNotMatter at 0 ahead of immediate, daily and weekly at 1
 * to 3. Each is one above its UserAlertFrequency value; for example, Weekly is 3 here and 2 there.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UserAlertUpdateFrequency
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "doesnotmatter")]
        DoesNotMatter = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "immediate")]
        Immediate = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "daily")]
        Daily = 2,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "weekly")]
        Weekly = 3,
    }
}
