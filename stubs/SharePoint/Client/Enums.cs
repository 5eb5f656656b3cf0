// SharePoint stand-in: the client object model's enumerations that the plug-in names. Their
// values are those the plug-in's own enums mirror (ListTemplateTypes, PermissionTypes, CheckInTypes,
// MoveOperationOptions).
namespace Microsoft.SharePoint.Client
{
    /// <summary>
    /// Only some of the client library's template types are listed; the values shown match it, but
    /// members it has beyond these, such as AccessRequest (160), are missing here.
    /// </summary>
    public enum ListTemplateType
    {
        InvalidType = -1,
        NoListTemplate = 0,
        GenericList = 100,
        DocumentLibrary = 101,
        Survey = 102,
        Links = 103,
        Announcements = 104,
        Contacts = 105,
        Events = 106,
        Tasks = 107,
        DiscussionBoard = 108,
        PictureLibrary = 109,
        DataSources = 110,
        WebTemplateCatalog = 111,
        UserInformation = 112,
        WebPartCatalog = 113,
        ListTemplateCatalog = 114,
        XMLForm = 115,
        MasterPageCatalog = 116,
        NoCodeWorkflows = 117,
        WorkflowProcess = 118,
        WebPageLibrary = 119,
        CustomGrid = 120,
        SolutionCatalog = 121,
        NoCodePublic = 122,
        ThemeCatalog = 123,
        DataConnectionLibrary = 130,
        WorkflowHistory = 140,
        GanttTasks = 150,
        Meetings = 200,
        Agenda = 201,
        MeetingUser = 202,
        Decision = 204,
        MeetingObjective = 207,
        TextBox = 210,
        ThingsToBring = 211,
        HomePageLibrary = 212,
        Posts = 301,
        Comments = 302,
        Categories = 303,
        Facility = 402,
        Whereabouts = 403,
        CallTrack = 404,
        Circulation = 405,
        Timecard = 420,
        Holidays = 421,
        IMEDic = 499,
        ExternalList = 600,
        IssueTracking = 1100,
        AdminTasks = 1200,
        HealthRules = 1220,
        HealthReports = 1221,
    }

    /// <summary>
    /// The values match the client library's, but its AnonymousSearchAccessList (14) and
    /// AnonymousSearchAccessWebLists (32) are left out.
    /// </summary>
    public enum PermissionKind
    {
        EmptyMask,
        ViewListItems,
        AddListItems,
        EditListItems,
        DeleteListItems,
        ApproveItems,
        OpenItems,
        ViewVersions,
        DeleteVersions,
        CancelCheckout,
        ManagePersonalViews,
        ManageLists = 12,
        ViewFormPages,
        Open = 17,
        ViewPages,
        AddAndCustomizePages,
        ApplyThemeAndBorder,
        ApplyStyleSheets,
        ViewUsageData,
        CreateSSCSite,
        ManageSubwebs,
        CreateGroups,
        ManagePermissions,
        BrowseDirectories,
        BrowseUserInfo,
        AddDelPrivateWebParts,
        UpdatePersonalWebParts,
        ManageWeb,
        UseClientIntegration = 37,
        UseRemoteAPIs,
        ManageAlerts,
        CreateAlerts,
        EditMyUserInfo,
        EnumeratePermissions = 0x3f,
        FullMask = 0x41,
    }

    public enum QuickLaunchOptions
    {
        Off,
        On,
        DefaultValue,
    }

    public enum CheckinType
    {
        MinorCheckIn,
        MajorCheckIn,
        OverwriteCheckIn,
    }

    public enum MoveOperations
    {
        None = 0,
        Overwrite = 1,
        AllowBrokenThickets = 8,
        BypassApprovePermission = 0x40,
    }
}

// SharePoint stand-in: further enumerations the client object model stand-in uses.
namespace Microsoft.SharePoint.Client
{
    public enum BaseType { None = -1, GenericList = 0, DocumentLibrary = 1, Unused = 2, DiscussionBoard = 3, Survey = 4, Issue = 5 }

    public enum FileSystemObjectType { Invalid = -1, File = 0, Folder = 1, Web = 2 }

    [System.Flags]
    public enum AddFieldOptions { DefaultValue = 0, AddToDefaultContentType = 1, AddToNoContentType = 2, AddToAllContentTypes = 4, AddFieldInternalNameHint = 8, AddFieldToDefaultView = 16, AddFieldCheckDisplayName = 32 }

    public enum ViewType { None = 0, Html = 1, Grid = 2048, Calendar = 524288, Recurrence = 8193, Chart = 131072, Gantt = 67108864 }

    public enum ViewScope { DefaultValue, Recursive, RecursiveAll, FilesOnly }

    public enum RoleType { None, Guest, Reader, Contributor, WebDesigner, Administrator, Editor }
}
