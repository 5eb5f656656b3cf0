using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System.Linq;
using AutoMate.Plugins.SharePoint.Constructs;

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

		/// <summary>
		/// Creates the group with the role on the site; a title in use is GroupAlreadyExist, and any
		/// other failure is taken as the role not found.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (CreateGroupBinder)binder;
			var group = new GroupConstruct { Title = settings.RTitle, Description = settings.Description, RoleType = settings.RRoleType };
			Utilities.Invoke(settings, context, sharePoint =>
			{
				if (sharePoint.GetGroups().Any(g => string.Equals(g.Title, group.Title, System.StringComparison.OrdinalIgnoreCase)))
					throw new ActivityException(SharePointError.GroupAlreadyExist, R.ErrorGroupAlreadyExist);
				sharePoint.CreateGroup(group);
			}, SharePointError.RoleNotFound);
		}
	}
}
