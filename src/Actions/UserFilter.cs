/*
 * User filter choices without EnumMarkup, whose values follow declaration order: Login 0, Email 1,
 * UserId 2.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions

{
    public enum UserFilter
    {
        Login,
        Email,
        UserId,
    }
}
