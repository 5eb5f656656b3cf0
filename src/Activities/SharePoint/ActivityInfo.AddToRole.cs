using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	/// <summary>
	/// The Id "add_to_role" is a string. Its HelpId is out of sequence with its label order among
	/// these steps, so do not assume the numbering follows the names.
	/// </summary>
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

			// A non-empty login means a user target. Otherwise the ID is taken as a group id. The
			// words "user" and "group with id" are hard-coded English rather than resources, so
			// they are not localized.
			if (!string.IsNullOrEmpty(login))
				description.Append(string.Format(R.ActivitySDSharePointAddToRole, roleName, "user", login));
			else
				description.Append(string.Format(R.ActivitySDSharePointAddToRole, roleName, "group with id", id));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}
	}
}
