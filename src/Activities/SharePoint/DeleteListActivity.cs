/*
 * Deletes a SharePoint list named by its title as an automation step. The description quotes the
 * LIST attribute. Run passes the binder's RList to the client's DeleteList inside
 * Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointDeleteList", TitleResource = "ActivityTitleSharePointDeleteList", CategoryResource = "CategoryList", KeywordsResource = "KeywordsSharePointDeleteList", HelpId = 1005117)]
	[Activity(Id = "delete_list", BelongsTo = typeof(SharePointAction), BinderType = typeof(DeleteListBinder))]
	public class DeleteListActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for list activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			// The description uses the raw LIST attribute, while Run uses the binder's RList.
			string list = p.GetString(Parameters.ParamList);

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			description.Append(string.Format(R.ActivitySDSharePointDeleteList, list));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (DeleteListBinder)binder;
			// Failures of the delete are tagged SharePointError.WrongTitle.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.DeleteList(settings.RList), SharePointError.WrongTitle);
		}
	}
}
