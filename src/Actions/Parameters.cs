namespace AutoMate.Plugins.SharePoint.Actions
{
	/// <summary>
	/// This is the parameters class, you can define common parameters for actions, make them having consistent naming across the plugin.
	/// </summary>
	public class Parameters
	{
		/// <summary>
		/// SharePoint site url parameter.
		/// </summary>
		public const string ParamSiteUrl = "SITE";
		/// <summary>
		/// The parameter to specify authentication type.
		/// </summary>
		public const string ParamAuthType = "AUTHTYPE";
		/// <summary>
		/// SharePoint user name parameter.
		/// </summary>
		public const string ParamUserName = "USERNAME";
		/// <summary>
		/// Result variable name parameter, this is usually used when want to store results into a variable.
		/// </summary>
		public const string ParamResultVariableName = "RESULTVARIABLE";
		/// <summary>
		/// Result dataset name parameter, this is usually used when want to store results into a dataset.
		/// </summary>
		public const string ParamDataset = "RESULTDATASET";
		/// <summary>
		/// SharePoint user password parameter.
		/// </summary>
		public const string ParamPassword = "PASSWORD";
		/// <summary>
		/// Domain name parameter, for domain network access.
		/// </summary>
		public const string ParamDomain = "DOMAIN";
		/// <summary>
		/// Timeout parameter.
		/// </summary>
		public const string ParamTimeout = "TIMEOUT";
		/// <summary>
		/// Session id parameter.
		/// </summary>
		public const string ParamSession = "SESSION";
		/// <summary>
		/// Query parameter, for caml query.
		/// </summary>
		public const string ParamQuery = "QUERY";
		/// <summary>
		/// List provider name parameter, for storing results.
		/// </summary>
		public const string ParamProvider = "PROVIDER";
		/// <summary>
		/// List name parameter.
		/// </summary>
		public const string ParamList = "LIST";
		/// <summary>
		/// List description name parameter.
		/// </summary>
		public const string ParamDesc = "DESC";
		/// <summary>
		/// List template type name parameter.
		/// </summary>
		public const string ParamTemplateType = "TEMPLATETYPE";
		/// <summary>
		/// List quick launch name parameter.
		/// </summary>
		public const string ParamQuickLaunch = "QUICKLAUNCH";
		/// <summary>
		/// Enable attachments name parameter.
		/// </summary>
		public const string ParamEnableAttachments = "ENABLEATTACHMENTS";
		/// <summary>
		/// Enable folders name parameter.
		/// </summary>
		public const string ParamEnableFolderCreation = "ENABLEFOLDER";
		/// <summary>
		/// Enable versions name parameter.
		/// </summary>
		public const string ParamEnableVersioning = "ENABLEVERSIONING";
		/// <summary>
		/// Remove columns name parameter.
		/// </summary>
		public const string ParamRemoveColumns = "REMOVECOLUMNS";
		/// <summary>
		/// List item ID parameter.
		/// </summary>
		public const string ParamId = "ID";
		/// <summary>
		/// List Language parameter.
		/// </summary>
		public const string ParamLanguage = "LANGUAGE";
		/// <summary>
		/// List use site permission parameter.
		/// </summary>
		public const string ParamUseSitePermission = "USESITEPERMISSION";
		/// <summary>
		/// SharePoint or File url parameter.
		/// </summary>
		public const string ParamUrl = "URL";
		/// <summary>
		/// List or group title parameter.
		/// </summary>
		public const string ParamTitle = "TITLE";
		/// <summary>
		/// List Library parameter.
		/// </summary>
		public const string ParamLibrary = "LIBRARY";
		/// <summary>
		/// Source file parameter.
		/// </summary>
		public const string ParamSource = "SOURCE";
		/// <summary>
		/// Destination file parameter.
		/// </summary>
		public const string ParamDestination = "DESTINATION";
		/// <summary>
		/// Overwrite file parameter.
		/// </summary>
		public const string ParamOverwrite = "OVERWRITE";
		/// <summary>
		/// CheckIn comment parameter.
		/// </summary>
		public const string ParamComment = "COMMENT";
		/// <summary>
		/// CheckIn type parameter.
		/// </summary>
		public const string ParamCheckinType = "CHECKINTYPE";
		/// <summary>
		/// Move operation parameter.
		/// </summary>
		public const string ParamMoveOperation = "MOVEOPERATION";
		/// <summary>
		/// Source folder parameter.
		/// </summary>
		public const string ParamFolder = "FOLDER";
		/// <summary>
		/// New file name parameter.
		/// </summary>
		public const string ParamNewName = "NEWNAME";
		/// <summary>
		/// Role type parameter.
		/// </summary>
		public const string ParamRoleType = "ROLETYPE";
		/// <summary>
		/// Email parameter.
		/// </summary>
		public const string ParamEmail = "EMAIL";
		/// <summary>
		/// Login name parameter.
		/// </summary>
		public const string ParamLogin = "LOGIN";
		/// <summary>
		/// User id parameter.
		/// </summary>
		public const string ParamUserId = "USERID";
		/// <summary>
		/// Name parameter.
		/// </summary>
		public const string ParamName = "NAME";
		/// <summary>
		/// Order parameter.
		/// </summary>
		public const string ParamOrder = "ORDER";
		/// <summary>
		/// Permission name parameter.
		/// </summary>
		public const string ParamPermissions = "PERMISSIONS";
		/// <summary>
		/// Version parameter.
		/// </summary>
		public const string ParamVersion = "VERSION";
		/// <summary>
		/// New Title parameter.
		/// </summary>
		public const string ParamNewTitle = "NEWTITLE";
		/// <summary>
		/// List item attachment parameter.
		/// </summary>
		public const string ParamAttachment = "ATTACHMENT";
		/// <summary>
		/// Break each list item inheritance role.
		/// </summary>
		public const string ParamBreakRoleInheritance = "BREAKROLE";
		/// <summary>
		/// Copy each list item inherited role to new role.
		/// </summary>
		public const string ParamCopyRoleAssignments = "COPYROLES";
		/// <summary>
		/// Clear each list item's subscopes.
		/// </summary>
		public const string ParamClearSubscopes = "CLEARSUBSCOPES";
		/// <summary>
		/// List item id parameter.
		/// </summary>
		public const string ParamItemId = "ITEMID";
		/// <summary>
		/// Proxy Type parameter.
		/// </summary>
		public const string ParamProxyType = "PROXYTYPE";
		/// <summary>
		/// Proxy Port parameter.
		/// </summary>
		public const string ParamProxyPort = "PROXYPORT";
		/// <summary>
		/// Proxy Server parameter.
		/// </summary>
		public const string ParamProxyServer = "PROXYSERVER";
		/// <summary>
		/// Proxy User parameter.
		/// </summary>
		public const string ParamProxyUser = "PROXYUSERNAME";
		/// <summary>
		/// Proxy Password parameter.
		/// </summary>
		public const string ParamProxyPassword = "PROXYPASSWORD";
		/// <summary>
		/// Client Certificate parameter.
		/// </summary>
		public const string ParamCertificate = "CERTIFICATE";
		/// <summary>
		/// Ignore Cert parameter.
		/// </summary>
		public const string ParamIgnoreCert = "IGNOREINVALIDCERTIFICATE";
		/// <summary>
		/// SITE ENTITY parameter.
		/// </summary>
		public const string ParamSiteName = "SITENAME";
		/// <summary>
		/// NOTES parameter.
		/// </summary>
		public const string ParamNotes = "NOTES";
		/// <summary>
		/// Default timeout.
		/// </summary>
		public const string Default_Timeout = "600";
		/// <summary>
		/// Default list item query.
		/// </summary>
		public const string Default_Query = "<View><RowLimit>25</RowLimit></View>";
		/// <summary>
		/// Default file query.
		/// </summary>
		public const string Default_FileQuery = "<View Scope='Recursive'><RowLimit>25</RowLimit></View>";
		/// <summary>
		/// Default list template type.
		/// </summary>
		public const string Default_TemplateType = "GenericList";
		/// <summary>
		/// Default list quick launch.
		/// </summary>
		public const string Default_QuickLaunch = "DefaultValue";
		/// <summary>
		/// Default list filter.
		/// </summary>
		public const string Default_DefaultFilter = "Doesn't matter";
		/// <summary>
		/// Default language.
		/// </summary>
		public const string Default_Language = "1033";
		/// <summary>
		/// Default template type of site.
		/// </summary>
		public const string Default_SiteTemplateType = "Blank Site : STS#1";
		/// <summary>
		/// Default proxy port.
		/// </summary>
		public const string Default_ProxyPort = "808";
		/// <summary>
		/// Default role type .
		/// </summary>
		public const string Default_RoleType = "Read";
	}
}
