/*
 * Three proxy settings numbered 0 to 2, with Default first. Here R resolves through the Common
 * resources namespace imported above, not the SharePoint one the other enums import.
 */
using AutoMate.Resources.Plugins.Common;
using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum ProxyType
	{
		[EnumMarkup(ResourceClass = typeof(R), LabelResource = nameof(R.EnumLabelProxyDefault), Parameter = "default")]
		Default = 0,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource = nameof(R.EnumLabelProxyNone), Parameter = "none")]
		None = 1,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource = nameof(R.EnumLabelProxyHttp), Parameter = "http")]
		Http = 2
	}
}
