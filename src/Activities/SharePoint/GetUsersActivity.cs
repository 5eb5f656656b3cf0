/*
 * Reads the users of one SharePoint group into a dataset as an automation step. The description
 * names the group id and the dataset. Run parses the id, fetches the users through
 * Utilities.Invoke, and stores them with Utilities.SetDataset.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointGetUsers", TitleResource = "ActivityTitleSharePointGetUsers", CategoryResource = "CategoryUser", KeywordsResource = "KeywordsSharePointGetUsers", HelpId = 1005133)]
	[Activity(Id = "get_users", BelongsTo = typeof(SharePointAction), BinderType = typeof(GetUsersBinder))]
	public class GetUsersActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for GetUsers activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string groupId = p.GetString(Parameters.ParamId);
			string dataset = p.GetString(Parameters.ParamDataset);

			// The group id goes first and the dataset name second in the format arguments.
			description.Append(string.Format(R.ActivitySDSharePointGetUsers, groupId, dataset));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (GetUsersBinder)binder;
			// RId is parsed into an int by GenericBinder.GetInt, keyed by GetUsersBinder.PId,
			// before any client call.
			int id = GenericBinder.GetInt(GetUsersBinder.PId, settings.RId);
			// Failures of GetUsers are tagged SharePointError.GroupNotFound. On success the users
			// are stored under RDataset.
			Utilities.SetDataset(context, settings.RDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetUsers(id), SharePointError.GroupNotFound));
		}
	}
}
