/*
 * Creates a permission role as an automation step. The description shows the role name and the
 * permissions text from the step. Run builds the role with Utilities.CreateRoleConstruct from the
 * name, description, permissions and order. Then, inside one Utilities.Invoke call, it checks the
 * existing roles for that name before creating it.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System.Linq;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointCreateRole", TitleResource = "ActivityTitleSharePointCreateRole", CategoryResource = "CategoryRole", KeywordsResource = "KeywordsSharePointCreateRole", HelpId = 1005110)]
	[Activity(Id = "create_role", BelongsTo = typeof(SharePointAction), BinderType = typeof(CreateRoleBinder))]
	public class CreateRoleActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for Create Role activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string roleName = p.GetString(Parameters.ParamName);
			string permission = p.GetString(Parameters.ParamPermissions);

			description.Append(string.Format(R.ActivitySDSharePointCreateRole, roleName, permission));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// A name in use is RoleAlreadyExist.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (CreateRoleBinder)binder;
			// The construct is built once, outside the lambda, so the duplicate check and
			// CreateRole both see the same role.Name.
			var role = Utilities.CreateRoleConstruct(settings.RName, settings.Description, settings.RPermission, settings.Order);
			Utilities.Invoke(settings, context, sharePoint =>
			{
				// The match ignores case, so a new "Editors" clashes with an existing "editors".
				// The check runs before CreateRole, so throwing here stops the creation.
				if (sharePoint.GetRoles().Any(r => string.Equals(r.Name, role.Name, System.StringComparison.OrdinalIgnoreCase)))
					throw new ActivityException(SharePointError.RoleAlreadyExist, R.ErrorRoleAlreadyExist);
				// Unlike most activities here, no error code is passed to Utilities.Invoke for
				// this call.
				sharePoint.CreateRole(role);
			});
		}
	}
}
