/*
 * Reads the sites into a dataset as an automation step. The description names the target dataset.
 * Run fetches the sites through Utilities.Invoke and stores them with Utilities.SetDataset under
 * the binder's RDataset.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointGetSites", TitleResource = "ActivityTitleSharePointGetSites", CategoryResource = "CategorySite", KeywordsResource = "KeywordsSharePointGetSites", HelpId = 1005132)]
	[Activity(Id = "get_sites", BelongsTo = typeof(SharePointAction), BinderType = typeof(GetSitesBinder))]
	public class GetSitesActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for GetSites activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			System.Text.StringBuilder description = new System.Text.StringBuilder();

			// The dataset name comes from the RESULTDATASET attribute.
			string dataset = p.GetString(Parameters.ParamDataset);

			description.Append(string.Format(R.ActivitySDSharePointGetSites, dataset));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (GetSitesBinder)binder;
			// The result of GetSites goes straight into the dataset. No error code is passed to
			// Utilities.Invoke here.
			Utilities.SetDataset(context, settings.RDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetSites()));
		}
	}
}
