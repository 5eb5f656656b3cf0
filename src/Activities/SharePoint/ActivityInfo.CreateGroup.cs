using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	/// <summary>
	/// The resource keys and the Id "create_group" are strings, so a misspelling compiles without
	/// error.
	/// </summary>
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointCreateGroup", TitleResource = "ActivityTitleSharePointCreateGroup", CategoryResource = "CategoryGroup", KeywordsResource = "KeywordsSharePointCreateGroup", HelpId = 1005108)]
	[Activity(Id = "create_group", BelongsTo = typeof(SharePointAction), BinderType = typeof(CreateGroupBinder))]
	public class CreateGroupActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for Create Group activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string title = p.GetString(Parameters.ParamTitle);
			// This reads the literal "ROLETYPE", which equals Parameters.ParamRoleType, so
			// renaming the constant leaves this line unchanged.
			string roleType = p.GetString("ROLETYPE");

			// Unlike the site template check, this tests for null or empty, so a blank role type
			// also falls back to "Read".
			if (string.IsNullOrEmpty(roleType))
				roleType = Parameters.Default_RoleType;

			description.Append(string.Format(R.ActivitySDSharePointCreateGroup, title, roleType));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}
	}
}
