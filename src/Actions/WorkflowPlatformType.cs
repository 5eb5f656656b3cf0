/*
 * Two workflow platform values with an explicit int backing type and no EnumMarkup attributes.
 */
namespace AutoMate.Plugins.SharePoint.Actions
{
  public enum WorkflowPlatformType : int
  {
    SharePoint2013 = 0,
    SharePoint2010 = 1,
  }
}
