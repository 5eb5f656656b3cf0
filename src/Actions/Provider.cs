/*
 * Two provider choices: Custom at 0, the default, with only a Parameter, and Session_Based at 1,
 * which also has a label resource.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum Provider
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter ="custom")]
		Custom = 0,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelSessionBased), Parameter ="session_based")]
		Session_Based = 1,
	}
}
