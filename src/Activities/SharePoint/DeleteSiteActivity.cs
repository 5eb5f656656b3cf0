/*
 * Deletes a SharePoint site named by its URL as an automation step. The description quotes the URL
 * attribute. Run passes the binder's RURL to the client's DeleteSite inside Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointDeleteSite", TitleResource = "ActivityTitleSharePointDeleteSite", CategoryResource = "CategorySite", KeywordsResource = "KeywordsSharePointDeleteSite", HelpId = 1005119)]
	[Activity(Id = "delete_site", BelongsTo = typeof(SharePointAction), BinderType = typeof(DeleteSiteBinder))]
	public class DeleteSiteActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for delete site activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			// The description shows the URL attribute as written in the step, while Run uses the
			// binder's RURL.
			string url = p.GetString(Parameters.ParamUrl);

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			description.Append(string.Format(R.ActivitySDSharePointDeleteSite, url));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (DeleteSiteBinder)binder;
			// Failures of the delete are tagged SharePointError.WrongUrl.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.DeleteSite(settings.RURL), SharePointError.WrongUrl);
		}
	}
}
