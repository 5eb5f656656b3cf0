/*
 * Defines the create-user-alert step. On the web at the site URL, Run resolves the user with the
 * binder's filter and adds a new alert to that user's alerts. It fills in the title, the list, an
 * optional item, and the delivery, event and frequency choices mapped to SharePoint enum types.
 * The alert is then stored with Update.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using Microsoft.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointCreateUserAlert),
        TitleResource = nameof(R.ActivityTitleSharePointCreateUserAlert),
        CategoryResource = nameof(R.CategoryServer),
        KeywordsResource = nameof(R.KeywordsSharePointCreateUserAlert),
        HelpId = 1005147)]
    [Activity(
        Id = "create_useralert",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(CreateUserAlertBinder)
    )]
    public class CreateUserAlertActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            CreateUserAlertBinder settings = (CreateUserAlertBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointCreateUserAlert,
                settings.User, settings.Title);
        }

        /// <summary>
        /// Creates the alert on the list, or on one of its items when an item ID is given.
        /// </summary>
        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (CreateUserAlertBinder)binder;
            Utilities.OnWeb(settings.RSiteURL, web =>
            {
                // The new alert is set up field by field here and stored by the single Update call
                // at the end, so every field must be set before that call.
                var alert = Utilities.GetUser(web, settings.UserFilter, settings.RUser).Alerts.Add();
                alert.Title = settings.RTitle;
                // TryGetList returns null for an unknown title, and the throw expression turns
                // that into WrongTitle. The list has to be set before the item lookup, because
                // that lookup goes through alert.List.
                alert.List = web.Lists.TryGetList(settings.RList) ?? throw new ActivityException(SharePointError.WrongTitle, R.ErrorWrongTitle);
                // A blank or whitespace item ID leaves the alert on the whole list.
                if (!string.IsNullOrWhiteSpace(settings.ItemID))
                    alert.Item = Utilities.OnServer(() => alert.List.GetItemById(int.Parse(settings.ItemID)), SharePointError.ItemNotExist);
                // ToServer maps each binder choice to the SharePoint enum named in its type
                // argument, here the delivery channels type.
                alert.DeliveryChannels = Utilities.ToServer<SPAlertDeliveryChannels>(settings.AlertType);
                alert.EventType = Utilities.ToServer<SPEventType>(settings.AlertEvent);
                alert.AlertFrequency = Utilities.ToServer<SPAlertFrequency>(settings.AlertFrequency);
                alert.Update();
            });
        }
    }
}
