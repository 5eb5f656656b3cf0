/*
 * Changes the title and description of a SharePoint site, found by its URL, as an automation step.
 * The description quotes the URL attribute. Run packs the URL, title and description into a
 * SiteConstruct and passes it to the client's UpdateSite through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointUpdateSite", TitleResource = "ActivityTitleSharePointUpdateSite", CategoryResource = "CategorySite", KeywordsResource = "KeywordsSharePointUpdateSite", HelpId = 1005144)]
	[Activity(Id = "update_site", BelongsTo = typeof(SharePointAction), BinderType = typeof(UpdateSiteBinder))]
	public class UpdateSiteActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for Update Site activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			// The text shows the URL attribute as written in the step, while Run uses the binder's
			// RURL.
			string url = p.GetString(Parameters.ParamUrl);

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			description.Append(string.Format(R.ActivitySDSharePointUpdateSite, url));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// A blank title or description leaves it as it is.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (UpdateSiteBinder)binder;
			// The URL picks the site, and Title and Description carry the new values. No other
			// SiteConstruct field is set here.
			var site = new SiteConstruct { Url = settings.RURL, Title = settings.Title, Description = settings.Description };
			// Failures of the update are tagged SharePointError.WrongUrl.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.UpdateSite(site), SharePointError.WrongUrl);
		}
	}
}
