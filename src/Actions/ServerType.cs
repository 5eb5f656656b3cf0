/*
 * Names server kinds with literal Parameter strings, with SharePointOnline at 0 as the default.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum ServerType
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter="sharepointonline")]
		SharePointOnline = 0,
		[EnumMarkup(ResourceClass = typeof(R), Parameter="sharepoint2010", HideFromLists =true)]
		SharePoint2010 = 1,		
		/// <summary>
		/// Shares value 1 with SharePoint2010, so the two names are the same value and a switch can
		/// have a case for only one of them.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), Parameter = "sharepointonprem")]
		SharePointOnPrem = 1,		
		[EnumMarkup(ResourceClass = typeof(R), Parameter ="sharepoint2007", HideFromLists =true)]
		SharePoint2007 = 2,
	}
}
