using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    /// <summary>
    /// The label, title, category and keyword names resolve through R, so each must match a
    /// resource entry.
    /// </summary>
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
            // The cast holds because the Activity attribute binds this step to
            // UpdateUserAlertBinder.
            UpdateUserAlertBinder settings = (UpdateUserAlertBinder)args.Binder;

            // User, then alert ID, must match the placeholder order in the format string; no
            // session part is added.
            args.Builder.AppendFormat(R.ActivitySDSharePointUpdateUserAlert,
                settings.User, settings.ID);
        }
    }
}
