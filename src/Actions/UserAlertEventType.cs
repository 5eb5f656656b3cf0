/*
 * Event kinds an alert can watch, numbered 0 to 4 with All first, each with its lowercase name as
 * the EnumMarkup parameter. UserAlertUpdateEventType lists the same kinds one number higher, so
 * the integers of the two enums do not line up.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UserAlertEventType
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "all")]
        All = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "add")]
        Add = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "modify")]
        Modify = 2,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "delete")]
        Delete = 3,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "discussion")]
        Discussion = 4,
    }
}
