/*
 * Joins the seven SharePoint operation interfaces into one contract and adds a single method that
 * validates session authentication.
 */
namespace AutoMate.Plugins.SharePoint.Core
{
    public interface ISharePoint : ISharePointList, ISharePointFile, ISharePointSite, ISharePointGroup, ISharePointRole, ISharePointView, ISharePointWorkflow
    {
        void ValidateSessionAuthentication();
    }
}
