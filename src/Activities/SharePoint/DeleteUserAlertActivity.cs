/*
 * Defines the delete-user-alert step. On the web at the site URL, Run resolves the user with the
 * binder's filter and deletes the alert with the given GUID from that user's alert collection.
 * DescribeStep shows the ID and the user.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointDeleteUserAlert),
        TitleResource = nameof(R.ActivityTitleSharePointDeleteUserAlert),
        CategoryResource = nameof(R.CategoryServer),
        KeywordsResource = nameof(R.KeywordsSharePointDeleteUserAlert),
        HelpId = 1005148)]
    [Activity(
        Id = "delete_useralert",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(DeleteUserAlertBinder)
    )]
    public class DeleteUserAlertActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            DeleteUserAlertBinder settings = (DeleteUserAlertBinder)args.Binder;

            args.Builder.AppendFormat(R.ActivitySDSharePointDeleteUserAlert,
                settings.ID, settings.User);
        }

        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (DeleteUserAlertBinder)binder;
            Utilities.OnWeb(settings.RSiteURL, web =>
            {
                // The collection is taken from the resolved user, so the GUID is looked up only
                // among that user's alerts.
                var alerts = Utilities.GetUser(web, settings.UserFilter, settings.RUser).Alerts;
                // new Guid throws FormatException for text that is not in GUID form. It is built
                // inside the OnServer lambda, so both that parse and the delete run under the
                // ItemNotExist code.
                Utilities.OnServer(() => alerts.Delete(new Guid(settings.RID)), SharePointError.ItemNotExist);
            });
        }
    }
}
