using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	/// <summary>
	/// The Id "update_role" and the resource keys are strings that the compiler does not check.
	/// </summary>
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointUpdateRole", TitleResource = "ActivityTitleSharePointUpdateRole", CategoryResource = "CategoryRole", KeywordsResource = "KeywordsSharePointUpdateRole", HelpId = 1005143)]
	[Activity(Id = "update_role", BelongsTo = typeof(SharePointAction), BinderType = typeof(UpdateRoleBinder))]
	public class UpdateRoleActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for Update Role activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string roleName = p.GetString(Parameters.ParamName);

			// Only the role name is shown, at {0}. The changed permissions are not part of the
			// summary.
			description.Append(string.Format(R.ActivitySDSharePointUpdateRole, roleName));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// Changes only what the step sets: a blank new name, description or permissions, or an order
		/// of 0, leaves it as it is.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (UpdateRoleBinder)binder;
			var role = Utilities.CreateRoleConstruct(settings.NewName, settings.Description, settings.Permission, settings.Order);
			Utilities.Invoke(settings, context, sharePoint => sharePoint.UpdateRole(settings.RName, role), SharePointError.RoleNotFound);
		}
	}
}
