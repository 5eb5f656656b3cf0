/*
 * Reads the site's groups into a dataset as an automation step. The description names the target
 * dataset. Run fetches the groups through Utilities.Invoke and stores them with
 * Utilities.SetDataset under the binder's RDataset.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointGetGroups", TitleResource = "ActivityTitleSharePointGetGroups", CategoryResource = "CategoryGroup", KeywordsResource = "KeywordsSharePointGetGroups", HelpId = 1005128)]
	[Activity(Id = "get_groups", BelongsTo = typeof(SharePointAction), BinderType = typeof(GetGroupsBinder))]
	public class GetGroupsActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for GetGroup activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			// The dataset name comes from the RESULTDATASET attribute.
			string dataset = p.GetString(Parameters.ParamDataset);

			description.Append(string.Format(R.ActivitySDSharePointGetGroups, dataset));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (GetGroupsBinder)binder;
			// Utilities.Invoke runs first, and its result goes straight into Utilities.SetDataset
			// under RDataset. No error code is passed for this call.
			Utilities.SetDataset(context, settings.RDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetGroups()));
		}
	}
}
