/*
 * Assigns fixed integer error codes. Most sit in 30001 to 30017, while four codes lie outside that
 * range: 28010, 28022, 27108 and 27109. Because every code is explicit, reordering members keeps
 * each number.
 */
using Microsoft.SharePoint.Client;

namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum SharePointError
	{
		SPError = 30001,
		FileNotExist = 28010,
		FileAlreadyExist = 28022,
		ConnectionFailed = 30002,
		UnAuthorized = 30003,

		WrongTitle = 30004,
		WrongUrl = 30005,
		GroupNotFound = 30006,
		RoleNotFound = 30007,
		ItemNotExist = 30008,
		ListAlreadyExist = 30009,
		GroupAlreadyExist = 30010,
		RoleAlreadyExist = 30011,
		ActivityNotSupported = 30012,
		NoFilesWereUploaded = 27108,
		NoFilesWereDownloaded = 27109,
		FolderNotExist = 30013,
		ViewNotExist = 30014,

		InvalidWorkflowID = 30015,
		InvalidWorkflowInstanceID = 30016,
		WorkflowNotExist = 30017
	}
}
