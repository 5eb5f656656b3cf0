/*
 * Authentication schemes for web service calls, with explicit values 0 to 4 and lowercase
 * EnumMarkup parameters. None is 3 and Ntlm, declared last, is 4, so the stored number, not the
 * position of a member, identifies each mode.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum WebServiceAuthMode
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "basic")]
        Basic = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "digest")]
        Digest = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "proprietary")]
        Proprietary = 2,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "none")]
        None = 3,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "ntlm")]
        Ntlm = 4,
    }
}
