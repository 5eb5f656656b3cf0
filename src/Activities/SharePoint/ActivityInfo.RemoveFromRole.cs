using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	/// <summary>
	/// The Id "remove_from_role" and the resource keys are strings. This step reads no role name
	/// for its summary.
	/// </summary>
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

			// Login wins when it is non-empty, otherwise the group id is used. If both are empty,
			// the summary still says "group with id" followed by a blank. The inserted words are
			// fixed English.
			if (!string.IsNullOrEmpty(login))
				description.Append(string.Format(R.ActivitySDSharePointRemoveFromRole, "user", login));
			else
				description.Append(string.Format(R.ActivitySDSharePointRemoveFromRole, "group with id", id));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}
	}
}
