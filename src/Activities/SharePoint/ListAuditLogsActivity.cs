/*
 * Defines the list-audit-logs step. On the web at the site URL, Run reads the site collection's
 * audit entries and stores a projection of each one in the result dataset. The projection keeps
 * the time, the user login, the event, the item type and the document location.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System.Linq;
using Microsoft.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointListAuditLogs),
        TitleResource = nameof(R.ActivityTitleSharePointListAuditLogs),
        CategoryResource = nameof(R.CategoryServer),
        KeywordsResource = nameof(R.KeywordsSharePointListAuditLogs),
        HelpId = 1005149)]
    [Activity(
        Id = "list_auditlogs",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(ListAuditLogsBinder)
    )]
    public class ListAuditLogsActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            ListAuditLogsBinder settings = (ListAuditLogsBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointListAuditLogs,
                settings.SiteURL, settings.ResultDataset);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (ListAuditLogsBinder)binder;
            // The anonymous type renames UserLoginName to User and DocLocation to Location. Select
            // is lazy, so the entries are read only when something enumerates the projection, and
            // SetDataset is handed that projection inside the OnWeb callback.
            Utilities.OnWeb(settings.RSiteURL, web => Utilities.SetDataset(context, settings.RResultDataset, web.Site.Audit.GetEntries()
                .Select(entry => new { entry.Occurred, User = entry.UserLoginName, entry.Event, entry.ItemType, Location = entry.DocLocation })));
        }
    }
}
