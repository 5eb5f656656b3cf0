/*
 * Grants a named role to a user or to a group as an automation step. GetStepDescription phrases
 * the step around the login when one is given, and otherwise around the group id. Run turns the
 * binder into a PermissionConstruct and hands it to the client's AddPermission through
 * Utilities.Invoke, with the error code picked from the permission target.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointAddToRole", TitleResource = "ActivityTitleSharePointAddToRole", CategoryResource = "CategoryRole", KeywordsResource = "KeywordsSharePointAddToRole", HelpId = 1005134)]
	[Activity(Id = "add_to_role", BelongsTo = typeof(SharePointAction), BinderType = typeof(AddToRoleBinder))]
	public class AddToRoleActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for Add To Role activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string roleName = p.GetString(Parameters.ParamName);
			string login = p.GetString(Parameters.ParamLogin);
			string id = p.GetString(Parameters.ParamId);

			// A non-empty login wins. With LOGIN "user1" and ID "7", the text names the user
			// "user1". The id appears only when LOGIN is empty or missing, and it is then
			// introduced as "group with id".
			if (!string.IsNullOrEmpty(login))
				description.Append(string.Format(R.ActivitySDSharePointAddToRole, roleName, "user", login));
			else
				description.Append(string.Format(R.ActivitySDSharePointAddToRole, roleName, "group with id", id));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// Grants the role on the site, a list or an item to a user's login or a group's id, breaking
		/// the inheritance first when the step says so.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (AddToRoleBinder)binder;
			// The user type decides how settings.Add is read. For a user it is the login name. For
			// a group it is parsed into an int id by GenericBinder.GetInt, keyed by
			// AddToRoleBinder.PId. The field not chosen stays null or 0.
			bool byGroup = settings.userType == UserType.GroupID;
			// ListItemId is parsed from ItemId only when the target is a list item, and stays 0
			// for a site or list. ListTitle is copied for every target.
			var permission = new PermissionConstruct
			{
				RoleName = settings.RName,
				LoginName = byGroup ? null : settings.Add,
				GroupId = byGroup ? GenericBinder.GetInt(AddToRoleBinder.PId, settings.Add) : 0,
				BreakRoleInheritance = settings.CheckBreakRoleInheritance,
				CopyRoleAssignments = settings.CheckCopyRoleAssignments,
				ClearSubscopes = settings.CheckClearSubscopes,
				AddTo = settings.PermissionTo,
				ListTitle = settings.List,
				ListItemId = settings.PermissionTo == PermissionObject.ListItem ? GenericBinder.GetInt(AddToRoleBinder.PItemId, settings.ItemId) : 0
			};
			// Utilities.PermissionError chooses the error code from AddTo, so the code tagged on a
			// failure depends on whether the target is the site, a list or an item.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.AddPermission(permission), Utilities.PermissionError(permission.AddTo));
		}
	}
}
