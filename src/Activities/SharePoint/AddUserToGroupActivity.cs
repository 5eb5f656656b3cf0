/*
 * Adds a user to a SharePoint group as an automation step. The description quotes the step's TITLE
 * and ID attributes. Run parses the group id, packs the login, title and e-mail into a
 * UserConstruct, and calls the client's AddUserToGroup through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointAddUserToGroup", TitleResource = "ActivityTitleSharePointAddUserToGroup", CategoryResource = "CategoryUser", KeywordsResource = "KeywordsSharePointAddUserToGroup", HelpId = 1005103)]
	[Activity(Id = "add_user", BelongsTo = typeof(SharePointAction), BinderType = typeof(AddUserToGroupBinder))]
	public class AddUserToGroupActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for add user to group activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string id = p.GetString(Parameters.ParamId);
			string title = p.GetString(Parameters.ParamTitle);

			// The title is passed first and the group id second, so the resource string's
			// placeholders must keep that order.
			description.Append(string.Format(R.ActivitySDSharePointAddUserToGroup, title, id));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (AddUserToGroupBinder)binder;
			// The group id is parsed by GenericBinder.GetInt, keyed by AddUserToGroupBinder.PId,
			// before Utilities.Invoke runs, so this parsing sits outside the wrapped client call.
			int id = GenericBinder.GetInt(AddUserToGroupBinder.PId, settings.RId);
			var user = new UserConstruct { LoginName = settings.RLogin, Title = settings.RTitle, Email = settings.Email };
			// Failures of the call are tagged SharePointError.GroupNotFound.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.AddUserToGroup(id, user), SharePointError.GroupNotFound);
		}
	}
}
