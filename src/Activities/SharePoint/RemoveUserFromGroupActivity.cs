/*
 * Removes a user from a SharePoint group as an automation step. The user is named by id, e-mail or
 * login. GetStepDescription picks one of two resource strings depending on whether a user id is
 * given. Run parses the group id, fills one field of a UserConstruct, and calls the client's
 * RemoveUserFromGroup through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointRemoveUserFromGroup", TitleResource = "ActivityTitleSharePointRemoveUserFromGroup", CategoryResource = "CategoryUser", KeywordsResource = "KeywordsSharePointRemoveUserFromGroup", HelpId = 1005138)]
	[Activity(Id = "remove_user", BelongsTo = typeof(SharePointAction), BinderType = typeof(RemoveUserFromGroupBinder))]
	public class RemoveUserFromGroupActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for remove user activity.
		/// </summary>
		/// <param name="p">Activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string groupId = p.GetString(Parameters.ParamId);
			string userIdentity = p.GetString(Parameters.ParamEmail);
			// The EMAIL attribute is preferred for the text. When it is empty or missing, the
			// LOGIN attribute is shown instead.
			if (string.IsNullOrEmpty(userIdentity))
				userIdentity = p.GetString(Parameters.ParamLogin);

			// When USERID is present, the separate user-id string is used even if EMAIL or LOGIN
			// is also set. The e-mail or login chosen above is then unused.
			if (p.Has(Parameters.ParamUserId))
				description.Append(string.Format(R.ActivitySDSharePointRemoveUserFromGroup_UserId, p.GetString(Parameters.ParamUserId), groupId));
			else
				description.Append(string.Format(R.ActivitySDSharePointRemoveUserFromGroup, userIdentity, groupId));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// The user is named by id, e-mail or login, as the step's filter says.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (RemoveUserFromGroupBinder)binder;
			// RID is parsed by GenericBinder.GetInt, keyed by RemoveUserFromGroupBinder.PId,
			// before any client call.
			int id = GenericBinder.GetInt(RemoveUserFromGroupBinder.PId, settings.RID);
			// settings.User fills only the field that matches userFilter, and the other two stay
			// null. With the filter set to Login, only LoginName carries the value.
			var user = new UserConstruct
			{
				Id = settings.userFilter == RemoveUsing.UserId ? settings.User : null,
				Email = settings.userFilter == RemoveUsing.Email ? settings.User : null,
				LoginName = settings.userFilter == RemoveUsing.Login ? settings.User : null
			};
			// Failures of the call are tagged SharePointError.GroupNotFound.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.RemoveUserFromGroup(id, user), SharePointError.GroupNotFound);
		}
	}
}
