/*
 * Names permission kinds, each with EnumMarkup label and parameter names taken through nameof. A
 * member without an initializer gets one more than the member before it, and the explicit values
 * at ManageLists, Open, UseClientIntegration, EnumeratePermissions and FullMask restart that
 * count. The values are ordinals, not bits, so ORing two of them gives another member:
 * ViewListItems (1) | AddListItems (2) yields 3, which is EditListItems.
 */
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;
using Microsoft.SharePoint.Client;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum PermissionTypes
	{
		/// <summary>
		/// First and without an initializer, EmptyMask is 0 and therefore the type's default.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelEmptyMask), Parameter = nameof(R.emtpy_mask))]
		EmptyMask,
		/// <summary>
		/// From here through ManagePersonalViews the values run 1 to 10. Inserting a member in this
		/// run shifts every later member up to ManageLists, whose explicit 12 holds.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelViewListItems), Parameter = nameof(R.view_list_items))]
		ViewListItems,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelAddListItems), Parameter =nameof(R.add_list_items))]
		AddListItems,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelEditListItems), Parameter = nameof(R.edit_list_items))]
		EditListItems,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelDeleteListItems), Parameter = nameof(R.delete_list_items))]
		DeleteListItems,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelApproveItems), Parameter = nameof(R.approve_items))]
		ApproveItems,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelOpenItems), Parameter =nameof(R.open_items))]
		OpenItems,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelViewVersions), Parameter =nameof(R.view_versions))]
		ViewVersions,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelDeleteVersions), Parameter=nameof(R.delete_versions))]
		DeleteVersions,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelCancelCheckout), Parameter =nameof(R.cancel_checkout))]
		CancelCheckout,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelManagePersonalViews), Parameter =nameof(R.manage_personal_views))]
		ManagePersonalViews,
		/// <summary>
		/// 12 skips 11, so no member has value 11, and ViewFormPages after it becomes 13.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelManageLists), Parameter =nameof(R.manage_lists))]
		ManageLists = 12,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelViewFormPages), Parameter =nameof(R.view_form_pages))]
		ViewFormPages,

		/// <summary>
		/// Open = 17 leaves 14 to 16 unnamed, and the run that follows counts up to ManageWeb at
		/// 31.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelOpen), Parameter =nameof(R.open))]
		Open = 17,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelViewPages), Parameter =nameof(R.view_pages))]
		ViewPages,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelAddAndCustomizePages), Parameter =nameof(R.add_and_customize_pages))]
		AddAndCustomizePages,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelApplyThemeAndBorder), Parameter =nameof(R.apply_theme_and_border))]
		ApplyThemeAndBorder,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelApplyStyleSheets), Parameter =nameof(R.apply_style_sheets))]
		ApplyStyleSheets,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelViewUsageData), Parameter =nameof(R.view_usage_data))]
		ViewUsageData,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelCreateSSCSite), Parameter =nameof(R.create_ssc_site))]
		CreateSSCSite,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelManageSubwebs), Parameter =nameof(R.manage_sub_webs))]
		ManageSubwebs,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelCreateGroups), Parameter =nameof(R.create_groups))]
		CreateGroups,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelManagePermissions), Parameter =nameof(R.manage_permissions))]
		ManagePermissions,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelBrowseDirectories), Parameter =nameof(R.browse_directories))]
		BrowseDirectories,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelBrowseUserInfo), Parameter =nameof(R.browse_user_info))]
		BrowseUserInfo,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelAddDelPrivateWebParts), Parameter =nameof(R.add_del_private_web_parts))]
		AddDelPrivateWebParts,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelUpdatePersonalWebParts), Parameter =nameof(R.update_personal_web_parts))]
		UpdatePersonalWebParts,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelManageWeb), Parameter =nameof(R.manage_web))]
		ManageWeb,
		/// <summary>
		/// 37 leaves 32 to 36 unnamed; UseRemoteAPIs through EditMyUserInfo then take 38 to 41.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelUseClientIntegration), Parameter =nameof(R.use_client_integration))]
		UseClientIntegration = 37,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelUseRemoteAPIs), Parameter =nameof(R.use_remote_apis))]
		UseRemoteAPIs,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelManageAlerts), Parameter =nameof(R.manage_alerts))]
		ManageAlerts,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelCreateAlerts), Parameter =nameof(R.create_alerts))]
		CreateAlerts,
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelEditMyUserInfo), Parameter =nameof(R.edit_my_user_info))]
		EditMyUserInfo,

		/// <summary>
		/// 0x3f is 63, so 42 to 62 have no member.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelEnumeratePermissions), Parameter =nameof(R.enumerate_permissions))]
		EnumeratePermissions = 0x3f,

		/// <summary>
		/// 0x41 is 65, skipping 64. ORing every member above gives only 63, so this value does not
		/// arise from combining them.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelFullMask), Parameter =nameof(R.full_mask))]
		FullMask = 0x41
	}
}
