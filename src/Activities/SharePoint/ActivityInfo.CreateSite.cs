using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	/// <summary>
	/// The Id "create_site" and the resource keys are plain strings, so errors in them only show up
	/// when they are used.
	/// </summary>
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointCreateSite", TitleResource = "ActivityTitleSharePointCreateSite", CategoryResource = "CategorySite", KeywordsResource = "KeywordsSharePointCreateSite", HelpId = 1005112)]
	[Activity(Id = "create_site", BelongsTo = typeof(SharePointAction), BinderType = typeof(CreateSiteBinder))]
	public class CreateSiteActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for create site activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			string title = p.GetString(Parameters.ParamTitle);
			string tmpType;

			// Presence is checked with Has rather than emptiness. A TEMPLATETYPE key that is
			// present but empty shows blank instead of falling back to Default_SiteTemplateType.
			if (p.Has(Parameters.ParamTemplateType))
				tmpType = p.GetString(Parameters.ParamTemplateType);
			else
				tmpType = Parameters.Default_SiteTemplateType;

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			// Title is {0} and the template is {1}. With no TEMPLATETYPE set, the summary shows
			// "Blank Site : STS#1".
			description.Append(string.Format(R.ActivitySDSharePointCreateSite, title, tmpType));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}
	}
}
