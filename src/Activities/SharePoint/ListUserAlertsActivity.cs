/*
 * Defines the list-user-alerts step. On the web at the site URL, Run resolves the user with the
 * binder's filter and stores one row per alert of that user in the result dataset. DescribeStep
 * shows the user and the dataset name.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System.Linq;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointListUserAlerts),
        TitleResource = nameof(R.ActivityTitleSharePointListUserAlerts),
        CategoryResource = nameof(R.CategoryServer),
        KeywordsResource = nameof(R.KeywordsSharePointListUserAlerts),
        HelpId = 1005186)]
    [Activity(
        Id = "list_useralerts",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(ListUserAlertsBinder)
    )]
    public class ListUserAlertsActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            ListUserAlertsBinder settings = (ListUserAlertsBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointListUserAlerts,
                settings.User, settings.ResultDataset);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (ListUserAlertsBinder)binder;
            // Each alert becomes its ID, title, the list's title, the item ID, and its delivery,
            // event and frequency values. alert.Item?.ID leaves Item null for an alert with no
            // item, so that property is a nullable int. Select is lazy and runs inside the OnWeb
            // callback.
            Utilities.OnWeb(settings.RSiteURL, web => Utilities.SetDataset(context, settings.RResultDataset,
                Utilities.GetUser(web, settings.UserFilter, settings.RUser).Alerts.Select(alert => new
                {
                    alert.ID,
                    alert.Title,
                    List = alert.List.Title,
                    Item = alert.Item?.ID,
                    Delivery = alert.DeliveryChannels,
                    Event = alert.EventType,
                    Frequency = alert.AlertFrequency
                })));
        }
    }
}
