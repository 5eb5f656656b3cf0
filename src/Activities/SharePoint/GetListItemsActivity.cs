/*
 * Reads items of a SharePoint list into a dataset as an automation step. The description names the
 * list and the dataset. Run passes the list title, the CAML query and the column-name option to
 * the client's GetListItems through Utilities.Invoke, then stores the result under RDataset.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.Types;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointGetListItems", TitleResource = "ActivityTitleSharePointGetListItems", CategoryResource = "CategoryListItem", KeywordsResource = "KeywordsSharePointGetListItems", HelpId = 1005129)]
	[Activity(Id = "get_listitems", BelongsTo = typeof(SharePointAction), DefaultAttribute = "QUERY", BinderType = typeof(GetListItemsBinder))]
	public class GetListItemsActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for GetListItems activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			string dataset = p.GetString(Parameters.ParamDataset);
			string list = p.GetString(Parameters.ParamList);

			// The list name goes first and the dataset name second in the format arguments.
			description.Append(string.Format(R.ActivitySDSharePointGetListItems, list, dataset));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// Puts the items the query selects into the result dataset; no item gives an empty dataset.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (GetListItemsBinder)binder;
			string dataset = settings.RDataset;
			// The query and PreserveColumnNames go to the client together with the list title.
			// Failures are tagged SharePointError.WrongTitle.
			var items = Utilities.Invoke(settings, context, sharePoint => sharePoint.GetListItems(settings.RList, settings.RQuery, settings.PreserveColumnNames), SharePointError.WrongTitle);
			// A null result is replaced by a DataSet with no columns, so the named dataset is set
			// even when nothing comes back. This step writes through context.SetDataset directly,
			// rather than Utilities.SetDataset.
			context.SetDataset(dataset, items ?? new DataSet(new string[0]));
		}
	}
}
