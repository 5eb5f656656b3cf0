/*
 * Deletes a SharePoint group by its numeric id as an automation step. The description shows the ID
 * attribute. Run parses that id and calls the client's DeleteGroup inside Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointDeleteGroup", TitleResource = "ActivityTitleSharePointDeleteGroup", CategoryResource = "CategoryGroup", KeywordsResource = "KeywordsSharePointDeleteGroup", HelpId = 1005116)]
	[Activity(Id = "delete_group", BelongsTo = typeof(SharePointAction), BinderType = typeof(DeleteGroupBinder))]
	public class DeleteGroupActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for delete group activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string groupId = p.GetString(Parameters.ParamId);
			// The description shows the id exactly as written in the step, not the parsed number.
			description.Append(string.Format(R.ActivitySDSharePointDeleteGroup, groupId));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (DeleteGroupBinder)binder;
			// RId is parsed into an int by GenericBinder.GetInt, keyed by DeleteGroupBinder.PId,
			// before Utilities.Invoke is reached.
			int id = GenericBinder.GetInt(DeleteGroupBinder.PId, settings.RId);
			// Failures of the delete are tagged SharePointError.GroupNotFound.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.DeleteGroup(id), SharePointError.GroupNotFound);
		}
	}
}
