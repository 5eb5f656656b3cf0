/*
 * Changes the fields of one item in a SharePoint list as an automation step. The description names
 * the item id and the list. Run passes the list title, the item id and the field data to the
 * client's UpdateListItem through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System.Linq;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointUpdateListItem", TitleResource = "ActivityTitleSharePointUpdateListItem", CategoryResource = "CategoryListItem", KeywordsResource = "KeywordsSharePointUpdateListItem", HelpId = 1005142)]
	[Activity(Id = "update_listitem", BelongsTo = typeof(SharePointAction), BinderType = typeof(UpdateListItemBinder))]
	public class UpdateListItemActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for update list item activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			string list = p.GetString(Parameters.ParamList);
			string id = p.GetString(Parameters.ParamId);

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			// The item id goes first and the list name second, so the resource string's
			// placeholders must keep that order.
			description.Append(string.Format(R.ActivitySDSharePointUpdateListItem, id, list));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (UpdateListItemBinder)binder;
			// Unlike the group steps, RID goes to the client unparsed. DataList is turned into a
			// list with ToList. Failures are tagged SharePointError.ItemNotExist.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.UpdateListItem(settings.RList, settings.RID, settings.DataList.ToList()), SharePointError.ItemNotExist);
		}
	}
}
