/*
 * Two upload choices, single and multiple, each mapped through EnumMarkup to a lowercase parameter
 * string, with explicit values 0 and 1.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
    public enum UploadType
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "single")]
        Single = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "multiple")]
        Multiple = 1,
    }
}
