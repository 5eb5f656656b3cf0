/*
 * Declares option enums whose members carry EnumMarkup attributes tying each member to a label in
 * the R resource class and, for most enums, a lowercase Parameter string, plus one ActionInfo
 * subclass describing a SharePoint action. The class is tagged "amsharepoint" and defaults to
 * DownloadFilesActivity. It adds SharePoint-specific error entries to the base exception list and
 * returns a fixed, ordered array of 64 activity types. Its members share no state, so they can be
 * called in any order.
 */
using AutoMate.Core.Actions.Activities;
using AutoMate.Core.Actions.Enums;
using AutoMate.Core.Dependency;
using AutoMate.Plugins.SharePoint.Activities.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Utilities.UI.Attributes;
using System;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Actions
{
    #region EnumsFor:Actions

    #region AzureEnvironment

    /// <summary>
    /// Defines the AzureEnvironment type.
    /// </summary>
    public enum AzureEnvironment : byte
    {
        /// <summary>
        /// Backed by byte and numbered from 1, so default(AzureEnvironment), which is 0, matches no
        /// named member, and a zero-initialised field or an unset cast yields an unnamed value. The
        /// four Parameter strings are distinct, so a Parameter text identifies exactly one member.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelAzurePublic), ResourceClass = typeof(R), Parameter = "azure")]
        Azure = 1,

        /// <summary>
        /// Explicit values keep each member's number fixed if members are reordered; AzureChina is
        /// always 2.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelAzureChina), ResourceClass = typeof(R), Parameter = "azurechina")]
        AzureChina = 2,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelAzureGermany), ResourceClass = typeof(R), Parameter = "azuregermany")]
        AzureGermany = 3,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelAzureUSGovernment), ResourceClass = typeof(R), Parameter = "azureusgovernment")]
        AzureUSGovernment = 4,
    }

    #endregion

    #region BoolFilter

    /// <summary>
    /// Defines the BoolFilter type.
    /// </summary>
    public enum BoolFilter
    {
        /// <summary>
        /// BoolFilter has no explicit values, so DoesNotMatter is 0, Yes is 1 and No is 2. A
        /// default-initialised BoolFilter is therefore DoesNotMatter. This enum gives no
        /// LabelResource, only Parameter and ResourceClass.
        /// </summary>
        [EnumMarkup(Parameter = "doesnotmatter", ResourceClass = typeof(R))]
        DoesNotMatter,

        [EnumMarkup(Parameter = "yes", ResourceClass = typeof(R))]
        Yes,

        [EnumMarkup(Parameter = "no", ResourceClass = typeof(R))]
        No,
    }

    #endregion

    #region CheckInTypes

    /// <summary>
    /// Defines the CheckInTypes type.
    /// </summary>
    public enum CheckInTypes
    {
        /// <summary>
        /// Implicit numbering makes MinorCheckIn 0, MajorCheckIn 1 and OverwriteCheckIn 2.
        /// Inserting a member before an existing one shifts every later number, which changes any
        /// value stored as an integer.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelMinorCheckIn), ResourceClass = typeof(R), Parameter = "minor_checkin")]
        MinorCheckIn,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelMajorCheckIn), ResourceClass = typeof(R), Parameter = "major_checkin")]
        MajorCheckIn,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelOverwriteCheckIn), ResourceClass = typeof(R), Parameter = "overwrite_checkin")]
        OverwriteCheckIn,
    }

    #endregion

    #region DatabaseOptions

    /// <summary>
    /// Defines the DatabaseOptions type.
    /// </summary>
    public enum DatabaseOptions
    {
        /// <summary>
        /// Default is 0 and Specific is 1, so an unset DatabaseOptions reads as Default.
        /// </summary>
        [EnumMarkup(Parameter = "default", ResourceClass = typeof(R))]
        Default,

        [EnumMarkup(Parameter = "specific", ResourceClass = typeof(R))]
        Specific,
    }

    #endregion

    #region DownloadType

    /// <summary>
    /// Defines the DownloadType type.
    /// </summary>
    public enum DownloadType
    {
        /// <summary>
        /// Single is 0 and Multiple is 1, so an unset DownloadType reads as Single.
        /// </summary>
        [EnumMarkup(Parameter = "single", ResourceClass = typeof(R))]
        Single,

        [EnumMarkup(Parameter = "multiple", ResourceClass = typeof(R))]
        Multiple,
    }

    #endregion

    #region FilterType

    /// <summary>
    /// Defines the FilterType type.
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// Query is 0 and Id is 1, so an unset FilterType reads as Query.
        /// </summary>
        [EnumMarkup(Parameter = "query", ResourceClass = typeof(R))]
        Query,

        [EnumMarkup(Parameter = "id", ResourceClass = typeof(R))]
        Id
    }

    #endregion

    #region Languages

    /// <summary>
    /// Defines the Languages type.
    /// </summary>
    public enum Languages
    {
        /// <summary>
        /// Every member has an explicit, non-contiguous value, so converting a member to int yields
        /// that number rather than its position. For example, (int)Languages.English is 1033,
        /// although English is not the first member. Members here set only LabelResource and no
        /// Parameter.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelArabic), ResourceClass = typeof(R))]
        Arabic = 1025,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelBulgarian), ResourceClass = typeof(R))]
        Bulgarian = 1026,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelCatalan), ResourceClass = typeof(R))]
        Catalan = 1027,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelChinese), ResourceClass = typeof(R))]
        Chinese = 2052,

        /// <summary>
        /// The member name and its label resource differ. Chinese2 is shown with the
        /// EnumLabelTaiwanese text, so user-facing wording comes from the resource, not from the
        /// identifier.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelTaiwanese), ResourceClass = typeof(R))]
        Chinese2 = 1028,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelCroatian), ResourceClass = typeof(R))]
        Croatian = 1050,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelCzech), ResourceClass = typeof(R))]
        Czech = 1029,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelDanish), ResourceClass = typeof(R))]
        Danish = 1030,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelDutch), ResourceClass = typeof(R))]
        Dutch = 1043,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelEnglish), ResourceClass = typeof(R))]
        English = 1033,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelEstonian), ResourceClass = typeof(R))]
        Estonian = 1061,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelFinnish), ResourceClass = typeof(R))]
        Finnish = 1035,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelFrench), ResourceClass = typeof(R))]
        French = 1036,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelGerman), ResourceClass = typeof(R))]
        German = 1031,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelGreek), ResourceClass = typeof(R))]
        Greek = 1032,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelHebrew), ResourceClass = typeof(R))]
        Hebrew = 1037,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelHindi), ResourceClass = typeof(R))]
        Hindi = 1081, // 0x00000439

        [EnumMarkup(LabelResource = nameof(R.EnumLabelHungarian), ResourceClass = typeof(R))]
        Hungarian = 1038,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelItalian), ResourceClass = typeof(R))]
        Italian = 1040,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelJapanese), ResourceClass = typeof(R))]
        Japanese = 1041,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelKazakh), ResourceClass = typeof(R))]
        Kazakh = 1087,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelKorean), ResourceClass = typeof(R))]
        Korean = 1042,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelLatvian), ResourceClass = typeof(R))]
        Latvian = 1062,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelLithuanian), ResourceClass = typeof(R))]
        Lithuanian = 1063,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelNorwegian), ResourceClass = typeof(R))]
        Norwegian = 1044,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelPolish), ResourceClass = typeof(R))]
        Polish = 1045,

        /// <summary>
        /// Portuguese uses the EnumLabelBrazilian label and Portuguese2 uses EnumLabelPortuguese.
        /// Renaming members to match their labels would change the identifiers that code refers to,
        /// but not their numeric values.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelBrazilian), ResourceClass = typeof(R))]
        Portuguese = 1046,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelPortuguese), ResourceClass = typeof(R))]
        Portuguese2 = 2070,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelRomanian), ResourceClass = typeof(R))]
        Romanian = 1048,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelRussian), ResourceClass = typeof(R))]
        Russian = 1049,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelSerbian), ResourceClass = typeof(R))]
        Serbian = 2074,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelSlovak), ResourceClass = typeof(R))]
        Slovak = 1051,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelSlovenian), ResourceClass = typeof(R))]
        Slovenian = 1060,

        /// <summary>
        /// Spanish is 3082, the only value above 2100 in this enum, so code that range-checks these
        /// numbers must allow for it.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelSpanish), ResourceClass = typeof(R))]
        Spanish = 3082,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelSwedish), ResourceClass = typeof(R))]
        Swedish = 1053,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelThai), ResourceClass = typeof(R))]
        Thai = 1054, // 0x0000041E

        [EnumMarkup(LabelResource = nameof(R.EnumLabelTurkish), ResourceClass = typeof(R))]
        Turkish = 1055,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelUkrainian), ResourceClass = typeof(R))]
        Ukrainian = 1058
    }

    #endregion

    #region LaunchOptions

    /// <summary>
    /// Defines the LaunchOptions type.
    /// </summary>
    public enum LaunchOptions
    {
        /// <summary>
        /// Off is 0, On is 1 and DefaultValue is 2.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelOff), ResourceClass = typeof(R), Parameter = "off")]
        Off,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelOn), ResourceClass = typeof(R), Parameter = "on")]
        On,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelDefaultValue), ResourceClass = typeof(R), Parameter = "default_value")]
        DefaultValue
    }

    #endregion

    #region LaunchOptionsDefault

    /// <summary>
    /// Defines the LaunchOptionsDefault type.
    /// </summary>
    public enum LaunchOptionsDefault
    {
        /// <summary>
        /// Unlike LaunchOptions, this enum starts with DoesNotMatter, which moves every shared name
        /// up by one: Off is 1, On is 2 and DefaultValue is 3. Casting between the two enums by
        /// number changes meaning. For example, LaunchOptions.On (1) cast to LaunchOptionsDefault
        /// becomes Off.
        /// </summary>
        [EnumMarkup(LabelResource = nameof(R.EnumLabelDoesNotMatter), ResourceClass = typeof(R), Parameter = "does_not_matter")]
        DoesNotMatter,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelOff), ResourceClass = typeof(R), Parameter = "off")]
        Off,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelOn), ResourceClass = typeof(R), Parameter = "on")]
        On,

        [EnumMarkup(LabelResource = nameof(R.EnumLabelDefaultValue), ResourceClass = typeof(R), Parameter = "default_value")]
        DefaultValue
    }

    #endregion

    #endregion

    /// <summary>
    /// Metadata for the action: the Miscellaneous category, an Enterprise license requirement, and
    /// title, description and keyword texts resolved by name from R. The Action attribute below
    /// sets the tag and makes DownloadFilesActivity the activity used by default.
    /// </summary>
    [ActionMetadata(LicenseId = "C5CF55CA-B4AC-4DAA-A993-F1305D4B24A1",
        Category = ActionCategory.Miscellaneous,
        LicenseNeeded = LicenseType.Enterprise,
        TitleResource = nameof(R.ActionTitleSharePoint),
        DescriptionResource = nameof(R.ActionDescriptionSharePoint1),
        KeywordsResource = nameof(R.KeywordsSharePoint),
        HelpId = 1005100,
        ResourceClass = typeof(R))]
    [Action(Tag = "amsharepoint", DefaultActivity = typeof(DownloadFilesActivity))]
    public class SharePointAction : ActionInfo
    {
        /// <summary>
        /// Fills the caller-supplied list with every exception this action can report. The list is
        /// mutated in place and nothing is returned.
        /// </summary>
        public override void DeclareExceptions(IList<AutoMateException> exceptions)
        {
            // The base entries go first, so the five general exceptions and the
            // SharePoint-specific ones are appended after whatever the base class declares.
            base.DeclareExceptions(exceptions);
            exceptions.Add(new ActionNotSupportedException());
            exceptions.Add(new MissingRequiredParameterException());
            exceptions.Add(new VariableNotFoundException());
            exceptions.Add(new VariableUpdateException());
            exceptions.Add(new DatasetPopulationException());
            // Each ActivityException pairs a SharePointError code with its message resource from
            // R. There are 21 such pairs, from ConnectionFailed through ActivityNotSupported.
            // Adding a new error code means adding a matching pair here.
            exceptions.Add(new ActivityException(SharePointError.ConnectionFailed, R.ErrorConnectionFailed));
            exceptions.Add(new ActivityException(SharePointError.UnAuthorized, R.ErrorUnAuthorized));
            exceptions.Add(new ActivityException(SharePointError.WrongUrl, R.ErrorWrongUrl));
            exceptions.Add(new ActivityException(SharePointError.WrongTitle, R.ErrorWrongTitle));
            exceptions.Add(new ActivityException(SharePointError.WorkflowNotExist, R.ErrorWorkflowNotExist));
            exceptions.Add(new ActivityException(SharePointError.ViewNotExist, R.ErrorViewNotExist));
            exceptions.Add(new ActivityException(SharePointError.ItemNotExist, R.ErrorItemNotExist));
            exceptions.Add(new ActivityException(SharePointError.InvalidWorkflowID, R.ErrorInvalidWorkflowID));
            exceptions.Add(new ActivityException(SharePointError.InvalidWorkflowInstanceID, R.ErrorInvalidWorkflowInstanceID));
            exceptions.Add(new ActivityException(SharePointError.GroupNotFound, R.ErrorGroupNotFound));
            exceptions.Add(new ActivityException(SharePointError.RoleNotFound, R.ErrorRoleNotFound));
            exceptions.Add(new ActivityException(SharePointError.ListAlreadyExist, R.ErrorListAlreadyExist));
            exceptions.Add(new ActivityException(SharePointError.GroupAlreadyExist, R.ErrorGroupAlreadyExist));
            exceptions.Add(new ActivityException(SharePointError.RoleAlreadyExist, R.ErrorRoleAlreadyExist));
            exceptions.Add(new ActivityException(SharePointError.FileNotExist, R.ErrorFileNotExist));
            exceptions.Add(new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist));
            exceptions.Add(new ActivityException(SharePointError.FolderNotExist, R.ErrorFolderNotExist));
            exceptions.Add(new ActivityException(SharePointError.NoFilesWereUploaded, R.ErrorNoFilesWereUploaded));
            exceptions.Add(new ActivityException(SharePointError.NoFilesWereDownloaded, R.ErrorNoFilesWereDownloaded));
            // SPError is the only entry in this list that names no specific condition.
            exceptions.Add(new ActivityException(SharePointError.SPError, R.ErrorSPError));
            exceptions.Add(new ActivityException(SharePointError.ActivityNotSupported, R.ErrorActivityNotSupported));
        }

        /// <summary>
        /// Returns a new array on every call, so callers may modify the result without affecting
        /// later calls.
        /// </summary>
        protected override Type[] GetActivityOrder() 
		{
			// The sequence groups activities by area: session start and end, files, folders,
			// lists, list items, attachments, sites, audit logs, backup and restore, user alerts,
			// workflows, views, groups, users, and roles. Within most groups, a get or list
			// activity comes before create, update and delete. DownloadFilesActivity, the default,
			// is fourth. A newly added activity type must be inserted here to appear in this
			// ordering.
			return new Type[] {
                typeof(CreateSessionActivity),
				typeof(EndSessionActivity),
				typeof(GetFilesActivity),
				typeof(DownloadFilesActivity),
				typeof(UploadFilesActivity),
				typeof(DeleteFileActivity),
				typeof(CheckInActivity),
				typeof(CheckOutActivity),
				typeof(UndoCheckOutActivity),
				typeof(CopyFileActivity),
				typeof(MoveFileActivity),
				typeof(GetFoldersActivity),
				typeof(CreateFolderActivity),
				typeof(DeleteFolderActivity),
				typeof(RenameFolderActivity),
				typeof(GetListsActivity),
				typeof(CreateListActivity),
				typeof(DeleteListActivity),
				typeof(UpdateListActivity),
				typeof(DescribeListActivity),
				typeof(GetListItemsActivity),
				typeof(AddListItemActivity),
				typeof(RemoveListItemActivity),
				typeof(UpdateListItemActivity),
				typeof(GetAttachmentsActivity),
				typeof(AddAttachmentActivity),
				typeof(DownloadAttachmentActivity),
				typeof(DeleteAttachmentActivity),
				typeof(SearchSitesActivity),
				typeof(GetSitesActivity),
				typeof(CreateSiteActivity),
				typeof(DeleteSiteActivity),
				typeof(UpdateSiteActivity),
				typeof(ListAuditLogsActivity),
				typeof(BackupSiteActivity),
				typeof(RestoreSiteActivity),
				typeof(ListUserAlertsActivity),
				typeof(CreateUserAlertActivity),
				typeof(UpdateUserAlertActivity),
				typeof(DeleteUserAlertActivity),
				typeof(GetWorkflowsActivity),
				typeof(GetWorkflowInstancesActivity),
				typeof(StartWorkflowActivity),
				typeof(CancelWorkflowActivity),
				typeof(ResumeWorkflowActivity),
				typeof(SuspendWorkflowActivity),
				typeof(TerminateWorkflowActivity),
				typeof(GetViewsActivity),
				typeof(AddViewActivity),
				typeof(UpdateViewActivity),
				typeof(DeleteViewActivity),
				typeof(GetGroupsActivity),
				typeof(CreateGroupActivity),
				typeof(DeleteGroupActivity),
				typeof(UpdateGroupActivity),
				typeof(GetUsersActivity),
				typeof(AddUserToGroupActivity),
				typeof(RemoveUserFromGroupActivity),
				typeof(GetRolesActivity),
				typeof(CreateRoleActivity),
				typeof(DeleteRoleActivity),
				typeof(UpdateRoleActivity),
				typeof(AddToRoleActivity),
				typeof(RemoveFromRoleActivity)
			};
		}

        /// <summary>
        /// Expression-bodied override returning one constant string, identical for every instance
        /// and every read.
        /// </summary>
        public override string CryptPassphrase => "<crypt-passphrase>";
    }
}
