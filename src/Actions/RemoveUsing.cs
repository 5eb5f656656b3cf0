/*
 * Three choices, Login, Email and UserId, numbered 0 to 2 with literal Parameter strings; Login is
 * the default.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum RemoveUsing
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter ="login")]
		Login = 0,
		[EnumMarkup(ResourceClass = typeof(R), Parameter="email")]
		Email = 1,
		[EnumMarkup(ResourceClass = typeof(R), Parameter ="userid")]
		UserId = 2
	}
}
