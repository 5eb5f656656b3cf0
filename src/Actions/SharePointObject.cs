/*
 * Numbers five object kinds 0 to 4; List is the default.
 */
namespace AutoMate.Plugins.SharePoint.Actions
{
	public enum SharePointObject
	{
		List = 0,
		DocumentLibrary = 1,
		Site = 2,
		Items = 3,

		Workflow = 4
	}
}
