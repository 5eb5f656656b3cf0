/*
 * Event kinds for updates, with DoesNotMatter at 0 as an extra first choice, so each kind sits one
 * above its UserAlertEventType number. For example, Delete is 4 here and 3 there, so converting
 * between the two enums by integer cast lands on a different member.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UserAlertUpdateEventType
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "doesnotmatter")]
        DoesNotMatter = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "all")]
        All = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "add")]
        Add = 2,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "modify")]
        Modify = 3,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "delete")]
        Delete = 4,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "discussion")]
        Discussion = 5,
    }
}
