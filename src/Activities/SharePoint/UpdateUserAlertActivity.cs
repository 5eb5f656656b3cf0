/*
 * Defines the update-user-alert step. On the web at the site URL, Run resolves the user, finds
 * that user's alert by GUID, overwrites only the fields the binder sets, and stores the alert with
 * Update. DescribeStep shows the user and the alert ID.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System;
using Microsoft.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointUpdateUserAlert),
        TitleResource = nameof(R.ActivityTitleSharePointUpdateUserAlert),
        CategoryResource = nameof(R.CategoryServer),
        KeywordsResource = nameof(R.KeywordsSharePointUpdateUserAlert),
        HelpId = 1005188)]
    [Activity(
        Id = "update_useralert",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(UpdateUserAlertBinder)
    )]
    public class UpdateUserAlertActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            UpdateUserAlertBinder settings = (UpdateUserAlertBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointUpdateUserAlert,
                settings.User, settings.ID);
        }

        /// <summary>
        /// Changes only what the step sets: a blank title or "does not matter" leaves the alert's
        /// setting as it is.
        /// </summary>
        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (UpdateUserAlertBinder)binder;
            Utilities.OnWeb(settings.RSiteURL, web =>
            {
                var alerts = Utilities.GetUser(web, settings.UserFilter, settings.RUser).Alerts;
                // new Guid rejects text that is not in GUID form. Both that parse and the lookup
                // by GUID run inside OnServer with ItemNotExist. The lookup covers only the
                // resolved user's alerts.
                var alert = Utilities.OnServer(() => alerts[new Guid(settings.RID)], SharePointError.ItemNotExist);
                // Title is read in its plain form, not as a required value, so a blank or
                // whitespace title keeps the alert's current title.
                if (!string.IsNullOrWhiteSpace(settings.Title))
                    alert.Title = settings.Title;
                // Each choice set to DoesNotMatter leaves that field alone. Any other value goes
                // through ToServer into the SharePoint enum type, so a delivery choice becomes an
                // SPAlertDeliveryChannels value.
                if (settings.AlertType != UserAlertUpdateDelivery.DoesNotMatter)
                    alert.DeliveryChannels = Utilities.ToServer<SPAlertDeliveryChannels>(settings.AlertType);
                if (settings.AlertEvent != UserAlertUpdateEventType.DoesNotMatter)
                    alert.EventType = Utilities.ToServer<SPEventType>(settings.AlertEvent);
                if (settings.AlertFrequency != UserAlertUpdateFrequency.DoesNotMatter)
                    alert.AlertFrequency = Utilities.ToServer<SPAlertFrequency>(settings.AlertFrequency);
                // Update is called even when every setting was left alone, so the alert is stored
                // either way.
                alert.Update();
            });
        }
    }
}
