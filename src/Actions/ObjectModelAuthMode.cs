/*
 * Lists four authentication modes numbered 0 to 3, each with a literal Parameter string and no
 * LabelResource; Default, at 0, is the type's default.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum ObjectModelAuthMode
	{
		[EnumMarkup(ResourceClass = typeof(R), Parameter ="default")]
		Default = 0,
		[EnumMarkup(ResourceClass = typeof(R), Parameter ="basic")]
		Basic = 1,
		[EnumMarkup(ResourceClass = typeof(R), Parameter ="form")]
		Form = 2,
		[EnumMarkup(ResourceClass = typeof(R), Parameter ="anonymous")]
		Anonymous = 3
	}
}
