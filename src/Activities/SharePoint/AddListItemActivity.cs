/*
 * Adds one item to a SharePoint list as an automation step. GetStepDescription builds the step's
 * text from the LIST attribute and the session string. Run passes the binder's list title and
 * field data to the SharePoint client's AddListItem through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System.Linq;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointAddListItem", TitleResource = "ActivityTitleSharePointAddListItem", CategoryResource = "CategoryListItem", KeywordsResource = "KeywordsSharePointAddListItem", HelpId = 1005102)]
	[Activity(Id = "add_listitem", BelongsTo = typeof(SharePointAction), BinderType = typeof(AddListItemBinder))]
	public class AddListItemActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for add list item activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			// The description reads the LIST attribute straight from the step parameters, while
			// Run takes the list title from the binder's RList.
			string list = p.GetString(Parameters.ParamList);

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			description.Append(string.Format(R.ActivitySDSharePointAddListItem, list));
			// Utilities.GetSessionString supplies the trailing part of the text from the same
			// parameters and this activity's Action, as every activity in this folder does.
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (AddListItemBinder)binder;
			// DataList is turned into a list with ToList before the call. Failures are tagged
			// SharePointError.WrongTitle.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.AddListItem(settings.RList, settings.DataList.ToList()), SharePointError.WrongTitle);
		}
	}
}
