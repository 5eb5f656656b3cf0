/*
 * Removes a user's or group's role assignment as an automation step. The description is phrased
 * around the login when one is given, otherwise around the group id. Run builds a
 * PermissionConstruct with no role name and passes it to the client's RemovePermission through
 * Utilities.Invoke, with the error code picked from the target.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointRemoveFromRole", TitleResource = "ActivityTitleSharePointRemoveFromRole", CategoryResource = "CategoryRole", KeywordsResource = "KeywordsSharePointRemoveFromRole", HelpId = 1005137)]
	[Activity(Id = "remove_from_role", BelongsTo = typeof(SharePointAction), BinderType = typeof(RemoveFromRoleBinder))]
	public class RemoveFromRoleActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for Remove From Role activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string login = p.GetString(Parameters.ParamLogin);
			string id = p.GetString(Parameters.ParamId);

			// A non-empty LOGIN wins. The ID attribute is shown only when LOGIN is empty or
			// missing, and it is then introduced as "group with id".
			if (!string.IsNullOrEmpty(login))
				description.Append(string.Format(R.ActivitySDSharePointRemoveFromRole, "user", login));
			else
				description.Append(string.Format(R.ActivitySDSharePointRemoveFromRole, "group with id", id));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// Removes the role assignment of a user's login or a group's id from the site, a list or an item.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (RemoveFromRoleBinder)binder;
			// For a group, RId is parsed by GenericBinder.GetInt, keyed by
			// RemoveFromRoleBinder.PId, and LoginName stays null. For a user, RLogin is used and
			// GroupId stays 0.
			bool byGroup = settings.userType == UserType.GroupID;
			// The target is carried in AddTo, the same field the grant step uses. ListTitle is
			// left null for the site. ListItemId is parsed from ItemId only for a list item, so
			// removing from a list sends its title with an item id of 0.
			var permission = new PermissionConstruct
			{
				LoginName = byGroup ? null : settings.RLogin,
				GroupId = byGroup ? GenericBinder.GetInt(RemoveFromRoleBinder.PId, settings.RId) : 0,
				AddTo = settings.PermissionFrom,
				ListTitle = settings.PermissionFrom == PermissionObject.Site ? null : settings.RList,
				ListItemId = settings.PermissionFrom == PermissionObject.ListItem ? GenericBinder.GetInt(RemoveFromRoleBinder.PItemId, settings.ItemId) : 0
			};
			// Utilities.PermissionError chooses the error code from the same target value,
			// matching the grant step's handling.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.RemovePermission(permission), Utilities.PermissionError(permission.AddTo));
		}
	}
}
