/*
 * Two alert filter choices, login or email, with explicit values 0 and 1 and lowercase EnumMarkup
 * parameters.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UserAlertFilter
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "login")]
        Login = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "email")]
        Email = 1,
    }
}
