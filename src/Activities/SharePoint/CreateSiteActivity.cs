using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;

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
			string templateType;

			// Presence is checked with Has rather than emptiness. A TEMPLATETYPE key that is
			// present but empty shows blank instead of falling back to Default_SiteTemplateType.
			if (p.Has(Parameters.ParamTemplateType))
				templateType = p.GetString(Parameters.ParamTemplateType);
			else
				templateType = Parameters.Default_SiteTemplateType;

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			// Title is {0} and the template is {1}. With no TEMPLATETYPE set, the summary shows
			// "Blank Site : STS#1".
			description.Append(string.Format(R.ActivitySDSharePointCreateSite, title, templateType));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// The template is the name after the colon of the step's "Title : Name" choice; the new site
		/// goes to the dataset when the step names one.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (CreateSiteBinder)binder;
			string template = settings.RTemplateType;
			var site = new SiteConstruct
			{
				Title = settings.RTitle,
				Description = settings.Description,
				Url = settings.RURL,
				WebTemplate = template.Substring(template.LastIndexOf(':') + 1).Trim(),
				Language = LanguageName(settings.Language),
				UseSamePermissionsAsParentSite = settings.UsePermission
			};
			var created = Utilities.Invoke(settings, context, sharePoint => sharePoint.CreateSite(site));
			if (!string.IsNullOrEmpty(settings.Dataset))
				Utilities.SetDataset(context, settings.Dataset, new[] { created });
		}

		/// <summary>
		/// The binder holds a language's label, or a number that has none; the client parses the
		/// Languages member name (or the number).
		/// </summary>
		private static string LanguageName(string language)
		{
			foreach (Languages member in System.Enum.GetValues(typeof(Languages)))
				if (string.Equals(member.GetLabel(), language, System.StringComparison.OrdinalIgnoreCase))
					return member.ToString();
			return language;
		}
	}
}
