/*
 * Removes items from a SharePoint list as an automation step. The items are chosen either by id or
 * by a CAML query. The description quotes the list name. Run passes the list title, the id or
 * null, and the query to the client's RemoveListItem through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointRemoveListItem", TitleResource = "ActivityTitleSharePointRemoveListItem", CategoryResource = "CategoryListItem", KeywordsResource = "KeywordsSharePointRemoveListItem", HelpId = 1005136)]
	[Activity(Id = "remove_listitem", BelongsTo = typeof(SharePointAction), DefaultAttribute = "QUERY", BinderType = typeof(RemoveListItemBinder))]
	public class RemoveListItemActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for DeleteListItem activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			// Only the list name appears in the text, whichever filter the step uses.
			string list = p.GetString(Parameters.ParamList);

			description.Append(string.Format(R.ActivitySDSharePointRemoveListItem, list));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// Removes the items with the given ids, or every item the query selects.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (RemoveListItemBinder)binder;
			// Query is passed in both cases. The id is passed only when FilterBy is Id, and is
			// null otherwise.
			bool byId = settings.FilterBy == FilterType.Id;
			// The error code follows the filter: ItemNotExist when removing by id, WrongTitle when
			// removing by query.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.RemoveListItem(settings.RList, byId ? settings.Id : null, settings.Query),
				byId ? SharePointError.ItemNotExist : SharePointError.WrongTitle);
		}
	}
}
