/*
 * Names move options whose values are single bits (0, 1, 8 and 0x40), so they can be combined with
 * bitwise OR. For example, Overwrite | BypassApprovePermission gives 0x41, which is 65 and matches
 * no single member. None, at 0, is the default and leaves any value unchanged when ORed in.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;
using Microsoft.SharePoint.Client;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum MoveOperationOptions
	{
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelNone), Parameter =nameof(R.none))]
		None = 0,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelOverwrite), Parameter =nameof(R.overwrite))]
		Overwrite = 1,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelAllowBrokenThickets), Parameter =nameof(R.allow_broken_thickets))]
		AllowBrokenThickets = 8,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelBypassApprovePermission), Parameter =nameof(R.bypass_approve_permission))]
		BypassApprovePermission = 0x40
	}
}
