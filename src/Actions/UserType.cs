/*
 * Two user kinds with values set by order, UserLogin 0 and GroupID 1; reordering them changes both
 * values.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UserType
    {
        UserLogin,
        GroupID,
    }
}
