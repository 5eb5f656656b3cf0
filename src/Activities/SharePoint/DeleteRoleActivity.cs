/*
 * Deletes a permission role named by the step as an automation step. The description quotes the
 * NAME attribute. Run passes the binder's RName to the client's DeleteRole inside
 * Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointDeleteRole", TitleResource = "ActivityTitleSharePointDeleteRole", CategoryResource = "CategoryRole", KeywordsResource = "KeywordsSharePointDeleteRole", HelpId = 1005118)]
	[Activity(Id = "delete_role", BelongsTo = typeof(SharePointAction), BinderType = typeof(DeleteRoleBinder))]
	public class DeleteRoleActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for Delete Role activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			// The role name for the text comes from the NAME attribute, the same key that the
			// create and update role steps read.
			string roleName = p.GetString(Parameters.ParamName);

			description.Append(string.Format(R.ActivitySDSharePointDeleteRole, roleName));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (DeleteRoleBinder)binder;
			// The role is identified by name alone. Failures are tagged
			// SharePointError.RoleNotFound.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.DeleteRole(settings.RName), SharePointError.RoleNotFound);
		}
	}
}
