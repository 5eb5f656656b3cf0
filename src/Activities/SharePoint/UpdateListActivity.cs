/*
 * Changes a SharePoint list's settings and columns as an automation step. The description quotes
 * the LIST attribute. Run gathers the new title, description, quick launch choice, fields, columns
 * to remove and three enable flags into one ListConstruct. It then passes that construct to the
 * client's UpdateList through Utilities.Invoke.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System.Linq;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
	[ActivityMetadata(ResourceClass = typeof(R), LabelResource = "ActivityLabelSharePointUpdateList", TitleResource = "ActivityTitleSharePointUpdateList", CategoryResource = "CategoryList", KeywordsResource = "KeywordsSharePointUpdateList", HelpId = 1005141)]
	[Activity(Id = "update_list", BelongsTo = typeof(SharePointAction), BinderType = typeof(UpdateListBinder))]
	public class UpdateListActivity : ActivityInfo
	{
		/// <summary>
		/// Get description for update list activity.
		/// </summary>
		/// <param name="p">activity parameters</param>
		/// <returns>return description</returns>
		public override string GetStepDescription(AmlParam p)
		{
			// The text names the list by its current title from the LIST attribute, not by any new
			// title.
			string list = p.GetString(Parameters.ParamList);

			System.Text.StringBuilder description = new System.Text.StringBuilder();
			description.Append(string.Format(R.ActivitySDSharePointUpdateList, list));
			description.Append(Utilities.GetSessionString(p, Action));

			return description.ToString();
		}

		/// <summary>
		/// Changes only what the step sets; a quick launch choice other than on or off leaves it as it is.
		/// </summary>
		public override void Run(GenericBinder binder, IContext context)
		{
			var settings = (UpdateListBinder)binder;
			// RList names the list to change and NewTitle is its replacement. QuickLaunch On
			// becomes "yes" and Off becomes "no". The three Enable flags pass through
			// Utilities.ToYesNo. FieldList is turned into a list with ToList.
			var list = new ListConstruct
			{
				Title = settings.RList,
				NewTitle = settings.NewTitle,
				Description = settings.Description,
				QuickLaunch = settings.QuickLaunch == LaunchOptionsDefault.On ? "yes" : settings.QuickLaunch == LaunchOptionsDefault.Off ? "no" : null,
				Fields = settings.FieldList.ToList(),
				RemoveColumns = settings.RemoveColumns,
				EnableAttachments = Utilities.ToYesNo(settings.EnableAttachment),
				EnableFolderCreation = Utilities.ToYesNo(settings.EnableFolderCreation),
				EnableVersioning = Utilities.ToYesNo(settings.EnableVersioning)
			};
			// Failures of the update are tagged SharePointError.WrongTitle.
			Utilities.Invoke(settings, context, sharePoint => sharePoint.UpdateList(list), SharePointError.WrongTitle);
		}
	}
}
