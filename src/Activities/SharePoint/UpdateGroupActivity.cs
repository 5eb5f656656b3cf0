/*
 * Changes the title and description of a SharePoint group, found by its numeric id, as an
 * automation step. The description quotes the ID attribute. Run parses the id and passes a
 * GroupConstruct to the client's UpdateGroup through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointUpdateGroup", TitleResource = "ActivityTitleSharePointUpdateGroup", CategoryResource = "CategoryGroup", KeywordsResource = "KeywordsSharePointUpdateGroup", HelpId = 1005140)]
	[Activity(Id = "update_group", BelongsTo = typeof(SharePointAction), BinderType = typeof(UpdateGroupBinder))]
	public class UpdateGroupActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for Update Group activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			string id = p.GetString(Parameters.ParamId);

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			// Only the group id appears in the text, not the new title or description.
			description.Append(string.Format(R.ActivitySDSharePointUpdateGroup, id));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// A blank title or description leaves it as it is.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (UpdateGroupBinder)binder;
			// RID is parsed by GenericBinder.GetInt, keyed by UpdateGroupBinder.PId, before any
			// client call.
			int id = GenericBinder.GetInt(UpdateGroupBinder.PId, settings.RID);
			// Only the title and description go into the construct. The group is found by the id,
			// which is passed separately.
			var group = new GroupConstruct { Title = settings.Title, Description = settings.Description };
			// Failures of the update are tagged SharePointError.GroupNotFound.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.UpdateGroup(id, group), SharePointError.GroupNotFound);
		}
	}
}
