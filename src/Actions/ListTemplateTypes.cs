/*
 * Fixes a named integer for each list template kind and puts an EnumMarkup attribute on every
 * member with ResourceClass R, a LabelResource name and a Parameter name. Both names come from
 * nameof, which yields the referenced identifier as a compile-time string, so renaming a resource
 * property renames the strings with it while the numbers stay put. Every value is explicit, so
 * reordering members changes no number. Gaps in the numbering leave many integers with no named
 * member.
 */
using AutoMate.Utilities.UI.Attributes;
using Microsoft.SharePoint.Client;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum ListTemplateTypes
	{
		/// <summary>
		/// -1 is below every other member, so a value under zero can only be this one.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelInvalidType), Parameter =nameof(R.invalid_type))]
		InvalidType = -1,
		/// <summary>
		/// Value 0 makes this the enum's default, so an unassigned field or
		/// default(ListTemplateTypes) reads as NoListTemplate, not InvalidType.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelNoListTemplate), Parameter =nameof(R.no_list_template))]
		NoListTemplate = 0,

		/// <summary>
		/// Named templates start at 100, so integers 1 through 99 map to no member. Here nameof
		/// yields the strings "EnumLabelGenericList" and "generic_list", and each member below
		/// follows the same pattern with its own names.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelGenericList), Parameter =nameof(R.generic_list))]
		GenericList = 100,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelDocumentLibrary), Parameter =nameof(R.document_library))]
		DocumentLibrary = 101,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelSurvey), Parameter =nameof(R.survey))]
		Survey = 102,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelLinks), Parameter =nameof(R.links))]
		Links = 103,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelAnnouncements), Parameter =nameof(R.announcements))]
		Announcements = 104,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelContacts), Parameter =nameof(R.contacts))]
		Contacts = 105,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelEvents), Parameter =nameof(R.events))]
		Events = 106,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelTasks), Parameter =nameof(R.tasks))]
		Tasks = 107,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelDiscussionBoard), Parameter =nameof(R.discussion_board))]
		DiscussionBoard = 108,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelPictureLibrary), Parameter =nameof(R.picture_library))]
		PictureLibrary = 109,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelDataSources), Parameter =nameof(R.data_sources))]
		DataSources = 110,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelWebTemplateCatalog), Parameter =nameof(R.web_template_catalog))]
		WebTemplateCatalog = 111,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelUserInformation), Parameter =nameof(R.user_information))]
		UserInformation = 112,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelWebPartCatalog), Parameter =nameof(R.web_part_catalog))]
		WebPartCatalog = 113,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelListTemplateCatalog), Parameter =nameof(R.list_template_catalog))]
		ListTemplateCatalog = 114,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelXMLForm), Parameter =nameof(R.xml_form))]
		XMLForm = 115,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelMasterPageCatalog), Parameter =nameof(R.master_page_catalog))]
		MasterPageCatalog = 116,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelNoCodeWorkflows), Parameter =nameof(R.no_code_workflows))]
		NoCodeWorkflows = 117,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelWorkflowProcess), Parameter =nameof(R.workflow_process))]
		WorkflowProcess = 118,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelWebPageLibrary), Parameter =nameof(R.webpage_library))]
		WebPageLibrary = 119,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelCustomGrid), Parameter =nameof(R.cusom_grid))]
		CustomGrid = 120,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelSolutionCatalog), Parameter =nameof(R.solution_catalog))]
		SolutionCatalog = 121,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelNoCodePublic), Parameter =nameof(R.no_code_public))]
		NoCodePublic = 122,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelThemeCatalog), Parameter =nameof(R.theme_catalog))]
		ThemeCatalog = 123,

		/// <summary>
		/// Numbering jumps from 123 to 130, so a cast such as (ListTemplateTypes)125 gives an
		/// unnamed value whose ToString is "125" and for which Enum.IsDefined returns false.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelDataConnectionLibrary), Parameter =nameof(R.data_connection_library))]
		DataConnectionLibrary = 130,

		/// <summary>
		/// 140 and the 150 below stand alone; the values between them have no member.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelWorkflowHistory), Parameter =nameof(R.workflow_history))]
		WorkflowHistory = 140,
	
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelGanttTasks), Parameter =nameof(R.gantt_tasks))]
		GanttTasks = 150,

		/// <summary>
		/// The 200 block is not contiguous: 203, 205, 206, 208 and 209 have no member, so a new
		/// member added here needs one of those free numbers.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelMeetings), Parameter =nameof(R.meetings))]
		Meetings = 200,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelAgenda), Parameter =nameof(R.agenda))]
		Agenda = 201,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelMeetingUser), Parameter =nameof(R.meeting_user))]
		MeetingUser = 202,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelDecision), Parameter =nameof(R.decision))]
		Decision = 204,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelMeetingObjective), Parameter =nameof(R.meeting_objective))]
		MeetingObjective = 207,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelTextBox), Parameter =nameof(R.textbox))]
		TextBox = 210,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelThingsToBring), Parameter =nameof(R.things_to_bring))]
		ThingsToBring = 211,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelHomePageLibrary), Parameter =nameof(R.homepage_library))]
		HomePageLibrary = 212,

		/// <summary>
		/// The 300 block holds only 301 to 303, and 300 itself is unnamed.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelPosts), Parameter =nameof(R.posts))]
		Posts = 301,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelComments), Parameter =nameof(R.comments))]
		Comments = 302,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelCategories), Parameter =nameof(R.categories))]
		Categories = 303,

		/// <summary>
		/// The 400 range holds 402 to 405, then 420, 421 and 499; 400 and 401 are unnamed.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelFacility), Parameter =nameof(R.facility))]
		Facility = 402,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelWhereabouts), Parameter =nameof(R.whereabouts))]
		Whereabouts = 403,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelCallTrack), Parameter =nameof(R.call_track))]
		CallTrack = 404,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelCirculation), Parameter =nameof(R.circulation))]
		Circulation = 405,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelTimecard), Parameter =nameof(R.timecard))]
		Timecard = 420,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelHolidays), Parameter =nameof(R.holidays))]
		Holidays = 421,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelIMEDic), Parameter =nameof(R.ime_dic))]
		IMEDic = 499,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelExternalList), Parameter =nameof(R.external_list))]
		ExternalList = 600,

		/// <summary>
		/// The four-digit values 1100, 1200, 1220 and 1221 still fit in int, the enum's underlying
		/// type.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelIssueTracking), Parameter =nameof(R.issue_tracking))]
		IssueTracking = 1100,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelAdminTasks), Parameter =nameof(R.admin_tasks))]
		AdminTasks = 1200,

		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelHealthRules), Parameter =nameof(R.health_rules))]
		HealthRules = 1220,

		/// <summary>
		/// The last member has no trailing comma, so appending a member means adding one here
		/// first.
		/// </summary>
		[EnumMarkup(ResourceClass = typeof(R), LabelResource =nameof(R.EnumLabelHealthReports), Parameter =nameof(R.health_reports))]
		HealthReports = 1221

	}
}
