/*
 * Names three objects, Site, List and ListItem, numbered 0 to 2, each with a literal Parameter
 * string; Site, at 0, is the default.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum PermissionObject
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "site")]
		Site = 0,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "list")]
		List = 1,
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "listitem")]
		ListItem = 2
	}
}
