/*
 * Lists the authentication modes for SharePoint Online. Each member carries an EnumMarkup
 * attribute that names the resource class R, a label resource and a lowercase parameter string.
 * Values are set explicitly from 0 to 4, so reordering the members keeps their numbers.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum SharePointOnlineAuthMode
    {
        [EnumMarkup(
            ResourceClass = typeof(R),
            LabelResource = nameof(R.EnumLabelSPOAuthDefault),
            Parameter = "default")]
        Default = 0,

        [EnumMarkup(
            ResourceClass = typeof(R),
            LabelResource = nameof(R.EnumLabelSPOAuthSPAppOnly),
            Parameter = "spapponly")]
        SPAppOnly = 1,

        [EnumMarkup(
            ResourceClass = typeof(R),
            LabelResource = nameof(R.EnumLabelSPOAuthAADAppOnly),
            Parameter = "aadapponly")]
        AADAppOnly = 2,

        [EnumMarkup(
            ResourceClass = typeof(R),
            LabelResource = nameof(R.EnumLabelSPOAuthAADDelegated),
            Parameter = "aaddelegated")]
        AADDelegated = 3,

        /// <summary>
        /// The parameter here is "interactive" and the label resource is EnumLabelSPOAuthModern, so
        /// neither matches the member name; search for all three when renaming.
        /// </summary>
        [EnumMarkup(
            ResourceClass = typeof(R),
            LabelResource = nameof(R.EnumLabelSPOAuthModern),
            Parameter = "interactive")]
        Interactive = 4,
    }
}
