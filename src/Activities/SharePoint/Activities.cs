/*
 * Defines the SharePoint steps. Attributes tie each class to a step id, to SharePointAction and to
 * one binder type, and each class overrides a description plus Run. Descriptions either append
 * resource text for the typed binder to args.Builder (DescribeStep) or read raw keys from an
 * AmlParam and return a string (GetStepDescription). Run casts the binder, reads its R-prefixed
 * settings and hands a lambda over the SharePoint client to Utilities.Invoke, usually with a
 * SharePointError. Results go to a context variable or dataset. CreateSessionActivity checks
 * sign-in, then stores a server construct under a session name, which EndSessionActivity removes.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using System.Linq;
using AutoMate.Plugins.SharePoint.Constructs;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint;

/// <summary>
/// Resumes one workflow instance. The Activity attribute binds step id resume_workflow to
/// ResumeWorkflowBinder, and the metadata resource keys are looked up on R.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointResumeWorkflow",
    TitleResource = "ActivityTitleSharePointResumeWorkflow",
    CategoryResource = "CategoryWorkflow",
    KeywordsResource = "KeywordsSharePointResumeWorkflow",
    HelpId = 1005056)]
[Activity(
    Id = "resume_workflow",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(ResumeWorkflowBinder))]
public class ResumeWorkflowActivity : ActivityInfo
{
    public override void DescribeStep(DescribeStepArgs args)
    {
        // The cast relies on the framework passing the binder type named in the Activity
        // attribute. Any other binder type throws InvalidCastException here.
        var binder = (ResumeWorkflowBinder)args.Binder;
        // The description shows InstanceID, not the RInstanceID that Run reads, so the two can
        // differ in what they show.
        args.Builder.AppendFormat(R.ActivitySDSharePointResumeWorkflow, binder.InstanceID);
        // The session text is appended last, so every DescribeStep description ends with the
        // session part.
        Utilities.GetSharePointSessionString(binder, args.Builder);
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (ResumeWorkflowBinder)binder;
        // A delegate is passed instead of the value, so RInstanceID is read only when
        // ToWorkflowInstanceID calls it. That puts the read inside that call.
        var instance = Utilities.ToWorkflowInstanceID(() => settings.RInstanceID);
        // Nothing is stored. WorkflowNotExist is the error code handed to Invoke for this
        // operation.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.ResumeWorkflow(instance), SharePointError.WorkflowNotExist);
    }
}

/// <summary>
/// Starts a site or list workflow and stores what Invoke returns in the result variable.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointStartWorkflow",
    TitleResource = "ActivityTitleSharePointStartWorkflow",
    CategoryResource = "CategoryWorkflow",
    KeywordsResource = "KeywordsSharePointStartWorkflow",
    HelpId = 1005057)]
[Activity(
    Id = "start_workflow",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(StartWorkflowBinder))]
public class StartWorkflowActivity : ActivityInfo
{
    public override void DescribeStep(DescribeStepArgs args)
    {
        var binder = (StartWorkflowBinder)args.Binder;
        // WorkflowType is formatted from the enum value, for example List, and WorkflowName is
        // shown unresolved.
        args.Builder.AppendFormat(R.ActivitySDSharePointStartWorkflow,
            binder.WorkflowName,
            binder.WorkflowType);

        // The list title is added only for list workflows. Site workflows end straight with the
        // session text.
        if (binder.WorkflowType == WorkflowType.List)
            args.Builder.AppendFormat(R.ActivitySDSharePointListTitle, binder.List);

        Utilities.GetSharePointSessionString(binder, args.Builder);
    }

    /// <summary>
    /// Starts the workflow (a list one on the step's item) and puts the instance id into the result
    /// variable. Each parameter's value goes as the .NET type its Type names (Int32, Boolean,
    /// DateTime, …), as text when it names none.
    /// </summary>
    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (StartWorkflowBinder)binder;
        // onList decides which settings are read at all.
        bool onList = settings.WorkflowType == WorkflowType.List;
        // For a site workflow, RList and RItemID are never read. StartWorkflow then gets a null
        // list and item 0, so empty list settings cannot fail here.
        string list = onList ? settings.RList : null;
        int item = onList ? settings.RItemID : 0;
        string variable = settings.RResultVariable;
        // Every parameter value is converted before any SharePoint call, so a bad value fails
        // early. ToDictionary throws ArgumentException on two parameters with the same Name and
        // ArgumentNullException on a null Name. Example: Type "Int32" with Value "42" becomes the
        // boxed int 42.
        var parameters = settings.WorkflowParameters.ToDictionary(p => p.Name, p => ParameterValue(p.Type, p.Value));
        // The value Invoke returns from StartWorkflow is written to the variable named by
        // RResultVariable.
        context.SetVariable(variable, Utilities.Invoke(settings, context,
            sharePoint => sharePoint.StartWorkflow(settings.WorkflowType, settings.RWorkflowName, list, item, parameters), SharePointError.WorkflowNotExist));
    }

    /// <summary>
    /// Turns a parameter's text into a typed value. It returns the original string whenever no
    /// convertible type can be found.
    /// </summary>
    private static object ParameterValue(string type, string value)
    {
        // The type name is trimmed, prefixed with "System." and matched ignoring case, with
        // throwOnError false. For example, " int32 " resolves to System.Int32, while "Foo" or a
        // blank Type gives null. Names without an assembly are searched only in the calling
        // assembly and the core library.
        var target = string.IsNullOrWhiteSpace(type) ? null : System.Type.GetType("System." + type.Trim(), false, true);
        // A type that is not IConvertible keeps the raw string: "Guid" finds System.Guid but
        // returns the text unchanged. Invariant culture makes "3.5" as Double give 3.5 on any
        // machine. "abc" as Int32 throws FormatException, and a null value for a value type throws
        // InvalidCastException.
        return target == null || !typeof(System.IConvertible).IsAssignableFrom(target) ? value
            : System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// Lists workflow instances in one of three scopes and writes them to the result dataset.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointGetWorkflowInstances",
    TitleResource = "ActivityTitleSharePointGetWorkflowInstances",
    CategoryResource = "CategoryWorkflow",
    KeywordsResource = "KeywordsSharePointGetWorkflowInstances",
    HelpId = 1005054)]
[Activity(
    Id = "get_workflowinstances",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(GetWorkflowInstancesBinder))]
public class GetWorkflowInstancesActivity : ActivityInfo
{
    public override void DescribeStep(DescribeStepArgs args)
    {
        var binder = (GetWorkflowInstancesBinder)args.Binder;
        // The scope enum and the unresolved ResultDataset name fill the main format text.
        args.Builder.AppendFormat(R.ActivitySDSharePointGetWorkflowInstances,
            binder.Scope,
            binder.ResultDataset);

        // List scope adds the list title and ID scope adds the workflow id. Any other scope adds
        // nothing before the session text.
        if (binder.Scope == WorkflowInstanceScope.List)
            args.Builder.AppendFormat(R.ActivitySDSharePointListTitle, binder.List);
        else if (binder.Scope == WorkflowInstanceScope.ID)
            args.Builder.AppendFormat(R.ActivitySDSharePointWorkflowID, binder.WorkflowID);

        Utilities.GetSharePointSessionString(binder, args.Builder);
    }

    /// <summary>
    /// The site's instances, those on one item of a list, or those of one workflow by its id (a
    /// GUID, else InvalidWorkflowID).
    /// </summary>
    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (GetWorkflowInstancesBinder)binder;
        // Only the settings that belong to the chosen scope are read. The rest stay null or 0, so
        // unused fields are never evaluated.
        var scope = settings.Scope;
        string list = scope == WorkflowInstanceScope.List ? settings.RListTitle : null;
        int item = scope == WorkflowInstanceScope.List ? settings.RItemID : 0;
        string workflow = scope == WorkflowInstanceScope.ID ? settings.RWorkflowID : null;
        // The GUID check runs locally, before any server call. Guid.TryParse accepts forms with or
        // without braces or hyphens. An empty RWorkflowID is not null, so it fails the check and
        // throws InvalidWorkflowID.
        if (workflow != null && !System.Guid.TryParse(workflow, out _))
            throw new ActivityException(SharePointError.InvalidWorkflowID, R.ErrorInvalidWorkflowID);
        // The error code depends on scope. ID scope passes WorkflowNotExist, while site and list
        // scopes both pass WrongTitle. The returned set goes to RResultDataset through
        // Utilities.SetDataset.
        Utilities.SetDataset(context, settings.RResultDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetWorkflowInstances(scope, list, item, workflow),
            workflow != null ? SharePointError.WorkflowNotExist : SharePointError.WrongTitle));
    }
}

/// <summary>
/// Lists site or list workflows into the result dataset.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointGetWorkflows",
    TitleResource = "ActivityTitleSharePointGetWorkflows",
    CategoryResource = "CategoryWorkflow",
    KeywordsResource = "KeywordsSharePointGetWorkflows",
    HelpId = 1005055)]
[Activity(
    Id = "get_workflows",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(GetWorkflowsBinder))]
public class GetWorkflowsActivity : ActivityInfo
{
    public override void DescribeStep(DescribeStepArgs args)
    {
        var binder = (GetWorkflowsBinder)args.Binder;
        args.Builder.AppendFormat(R.ActivitySDSharePointGetWorkflows,
            binder.WorkflowType,
            binder.ResultDataset);

        // As with StartWorkflow, the list title appears only when WorkflowType is List.
        if (binder.WorkflowType == WorkflowType.List)
            args.Builder.AppendFormat(R.ActivitySDSharePointListTitle, binder.List);

        Utilities.GetSharePointSessionString(binder, args.Builder);
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (GetWorkflowsBinder)binder;
        // For site workflows, RList is never read and GetWorkflows receives null.
        string list = settings.WorkflowType == WorkflowType.List ? settings.RList : null;
        // WrongTitle is handed to Invoke for both workflow types.
        Utilities.SetDataset(context, settings.RResultDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetWorkflows(settings.WorkflowType, list), SharePointError.WrongTitle));
    }
}

/// <summary>
/// Runs a site search and writes the hits to the result dataset.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointSearchSites",
    TitleResource = "ActivityTitleSharePointSearchSites",
    CategoryResource = "CategorySite",
    KeywordsResource = "KeywordsSharePointSearchSites",
    HelpId = 1005062)]
[Activity(
    Id = "search_sites",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(SearchSitesBinder))]
public class SearchSitesActivity : ActivityInfo
{
    public override void DescribeStep(DescribeStepArgs args)
    {
        var binder = (SearchSitesBinder)args.Binder;

        args.Builder.AppendFormat(R.ActivitySDSharePointSearchSites,
            binder.Query,
            binder.ResultDataset);

        Utilities.GetSharePointSessionString(binder, args.Builder);
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (SearchSitesBinder)binder;
        // The search construct is filled before Invoke, so RQuery and RRowLimit are read even if
        // the call later fails. TrimDuplicates is taken from the binder as is.
        var search = new SearchConstruct { Query = settings.RQuery, RowLimit = settings.RRowLimit, TrimDuplicates = settings.TrimDuplicates };
        // No SharePointError is passed here, unlike most steps, so Invoke is called with only the
        // settings, context and lambda.
        Utilities.SetDataset(context, settings.RResultDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.Search(search)));
    }
}

/// <summary>
/// Writes the description of one list to a dataset.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointDescribeList",
    TitleResource = "ActivityTitleSharePointDescribeList",
    CategoryResource = "CategoryList",
    KeywordsResource = "KeywordsSharePointDescribeList",
    HelpId = 1005120)]
[Activity(
    Id = "describe_list",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(DescribeListBinder))]
public class DescribeListActivity : ActivityInfo
{
    /// <summary>
    /// Reads the raw LIST and RESULTDATASET keys from the AmlParam, not from a binder. The format
    /// receives the list first and the dataset second.
    /// </summary>
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string resultDataset = p.GetString("RESULTDATASET");
        string list = p.GetString("LIST");

        builder.Append(string.Format(R.ActivitySDSharePointDescribeList, list, resultDataset));
        // Action is the owning action instance and is passed so the session text can be built from
        // the same parameters.
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (DescribeListBinder)binder;
        // RDataset names the target dataset, and RList is the list title passed to DescribeList.
        // WrongTitle is the error code.
        Utilities.SetDataset(context, settings.RDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.DescribeList(settings.RList), SharePointError.WrongTitle));
    }
}

/// <summary>
/// Downloads one item attachment to a local file path.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointDownloadAttachment",
    TitleResource = "ActivityTitleSharePointDownloadAttachment",
    CategoryResource = "CategoryAttachment",
    KeywordsResource = "KeywordsSharePointDownloadAttachment",
    HelpId = 1005122)]
[Activity(
    Id = "download_attachment",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(DownloadAttachmentBinder))]
public class DownloadAttachmentActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string title = p.GetString("TITLE");
        string id = p.GetString("ID");
        string attachment = p.GetString("ATTACHMENT");
        string destination = p.GetString("DESTINATION");

        // The arguments are attachment, destination, id, title, which is not the order the keys
        // were read. The resource placeholders must follow this argument order.
        builder.Append(string.Format(R.ActivitySDSharePointDownloadAttachment,
            attachment,
            destination,
            id,
            title));

        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (DownloadAttachmentBinder)binder;
        string destination = settings.RDestination;
        // The local file check runs before contacting the server, and IsOverwrite skips it.
        // File.Exists returns false for a null, empty or malformed path and for a directory, so
        // such paths pass the check.
        if (!settings.IsOverwrite && System.IO.File.Exists(destination))
            throw new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist);
        // The file path, attachment name, list title and item id go to DownloadAttachment in that
        // order, with ItemNotExist as the error code.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.DownloadAttachment(destination, settings.RAttachment, settings.RTitle, settings.RId), SharePointError.ItemNotExist);
    }
}

/// <summary>
/// Removes one attachment from a list item.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointDeleteAttachment",
    TitleResource = "ActivityTitleSharePointDeleteAttachment",
    CategoryResource = "CategoryAttachment",
    KeywordsResource = "KeywordsSharePointDeleteAttachment",
    HelpId = 1005113)]
[Activity(
    Id = "delete_attachment",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(DeleteAttachmentBinder))]
public class DeleteAttachmentActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string title = p.GetString("TITLE");
        string id = p.GetString("ID");
        string attachment = p.GetString("ATTACHMENT");

        // The format takes attachment, id, title, while the add step below uses the same three
        // keys in the same order.
        builder.Append(string.Format(R.ActivitySDSharePointDeleteAttachment,
            attachment,
            id,
            title));

        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (DeleteAttachmentBinder)binder;
        // ItemNotExist is the error code. The attachment, title and id come from the resolved R
        // settings.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.DeleteAttachment(settings.RAttachment, settings.RTitle, settings.RId), SharePointError.ItemNotExist);
    }
}

/// <summary>
/// Adds a file as an attachment to a list item.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointAddAttachment",
    TitleResource = "ActivityTitleSharePointAddAttachment",
    CategoryResource = "CategoryAttachment",
    KeywordsResource = "KeywordsSharePointAddAttachment",
    HelpId = 1005101)]
[Activity(
    Id = "add_attachment",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(AddAttachmentBinder))]
public class AddAttachmentActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string title = p.GetString("TITLE");
        string id = p.GetString("ID");
        string attachment = p.GetString("ATTACHMENT");

        builder.Append(string.Format(R.ActivitySDSharePointAddAttachment,
            attachment,
            id,
            title));

        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (AddAttachmentBinder)binder;
        // The last argument to AddAttachment is always false, and no setting of this step changes
        // it.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.AddAttachment(settings.RAttachment, settings.RTitle, settings.RId, false), SharePointError.ItemNotExist);
    }
}

/// <summary>
/// Lists the attachments of one item into a dataset.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointGetAttachments",
    TitleResource = "ActivityTitleSharePointGetAttachments",
    CategoryResource = "CategoryAttachment",
    KeywordsResource = "KeywordsSharePointGetAttachments",
    HelpId = 1005125)]
[Activity(
    Id = "get_attachments",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(GetAttachmentsBinder))]
public class GetAttachmentsActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string title = p.GetString("TITLE");
        string id = p.GetString("ID");
        string resultDataset = p.GetString("RESULTDATASET");

        // The order here is id, title, result dataset.
        builder.Append(string.Format(R.ActivitySDSharePointGetAttachments,
            id,
            title,
            resultDataset));

        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (GetAttachmentsBinder)binder;
        // The item's attachments go through Utilities.SetDataset into RDataset. ItemNotExist is
        // the error code.
        Utilities.SetDataset(context, settings.RDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetAttachments(settings.RTitle, settings.RId), SharePointError.ItemNotExist));
    }
}

/// <summary>
/// Lists the site's roles into a dataset.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointGetRoles",
    TitleResource = "ActivityTitleSharePointGetRoles",
    CategoryResource = "CategoryRole",
    KeywordsResource = "KeywordsSharePointGetRoles",
    HelpId = 1005131)]
[Activity(
    Id = "get_roles",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(GetRolesBinder))]
public class GetRolesActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string resultDataset = p.GetString("RESULTDATASET");

        builder.Append(string.Format(R.ActivitySDSharePointGetRoles,
            resultDataset));

        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (GetRolesBinder)binder;
        // GetRoles takes no arguments and no SharePointError is given to Invoke.
        Utilities.SetDataset(context, settings.RDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetRoles()));
    }
}

/// <summary>
/// CreatesSession = true marks this as the step that opens a session in the metadata.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointCreateSession",
    TitleResource = "ActivityTitleSharePointCreateSession",
    CategoryResource = "CategorySession",
    KeywordsResource = "KeywordsSharePointCreateSession",
    CreatesSession = true,
    HelpId = 1005111)]
[Activity(
    Id = "create_session",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(CreateSessionBinder))]
public class CreateSessionActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        // The session name comes from Action.GetSessionName(p), not from a raw key, and the site
        // is read from the SITE key.
        return string.Format(R.ActivitySDSharePointCreateSession, Action.GetSessionName(p), p.GetString("SITE"));
    }

    /// <summary>
    /// Signs in with the step's connection settings and keeps them under the session name for the
    /// steps that follow.
    /// </summary>
    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (CreateSessionBinder)binder;
        // The server construct is built from the step's settings before any network call.
        var server = Utilities.CreateServerConstruct(settings);
        // A client is created only to check authentication inside OnServer, and failures are
        // reported as ConnectionFailed. If this throws, SetSession is never reached, so no session
        // is stored.
        Utilities.OnServer(() => Utilities.CreateClient(server).ValidateSessionAuthentication(), SharePointError.ConnectionFailed);
        // The stored value is the server construct, not the client used for the check.
        context.SetSession(settings.SessionName, server);
    }
}

/// <summary>
/// Closes the named session.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointEndSession",
    TitleResource = "ActivityTitleSharePointEndSession",
    CategoryResource = "CategorySession",
    KeywordsResource = "KeywordsSharePointEndSession",
    HelpId = 1005124)]
[Activity(
    Id = "end_session",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(EndSessionBinder))]
public class EndSessionActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        return string.Format(R.ActivitySDSharePointEndSession, Action.GetSessionName(p));
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        // The session is removed from the context by name only. No SharePoint call is made.
        context.RemoveSession(((EndSessionBinder)binder).SessionName);
    }
}

/// <summary>
/// DefaultAttribute marks QUERY as this step's default attribute. Run lists files of a library.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointGetFiles",
    TitleResource = "ActivityTitleSharePointGetFiles",
    CategoryResource = "CategoryDocument",
    KeywordsResource = "KeywordsSharePointGetFiles",
    HelpId = 1005126)]
[Activity(
    Id = "get_files",
    BelongsTo = typeof(SharePointAction),
    DefaultAttribute = "QUERY",
    BinderType = typeof(GetFilesBinder))]
public class GetFilesActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string resultDataset = p.GetString("RESULTDATASET");
        string library = p.GetString("LIBRARY");

        builder.Append(string.Format(R.ActivitySDSharePointGetFiles, library, resultDataset));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    /// <summary>
    /// Puts the files the query selects into the result dataset; no file gives an empty dataset.
    /// </summary>
    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (GetFilesBinder)binder;
        string dataset = settings.RDataset;
        // PreserveColumnNames is read from the binder unresolved and passed straight through to
        // GetFiles.
        var files = Utilities.Invoke(settings, context, sharePoint => sharePoint.GetFiles(settings.RLibrary, settings.RQuery, settings.PreserveColumnNames), SharePointError.WrongTitle);
        // A null result is replaced by an empty DataSet with zero columns, so the dataset is
        // always set. This step calls context.SetDataset directly instead of Utilities.SetDataset.
        context.SetDataset(dataset, files ?? new Types.DataSet(new string[0]));
    }
}

/// <summary>
/// Deletes one file by its URL, with FileNotExist as the error code.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointDeleteFile",
    TitleResource = "ActivityTitleSharePointDeleteFile",
    CategoryResource = "CategoryDocument",
    KeywordsResource = "KeywordsSharePointDeleteFile",
    HelpId = 1005114)]
[Activity(
    Id = "delete_file",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(DeleteFileBinder))]
public class DeleteFileActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string url = p.GetString("URL");

        builder.Append(string.Format(R.ActivitySDSharePointDeleteFile, url));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (DeleteFileBinder)binder;
        Utilities.Invoke(settings, context, sharePoint => sharePoint.DeleteFile(settings.RURL), SharePointError.FileNotExist);
    }
}

/// <summary>
/// Checks a file in, with a comment and a check-in type.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointCheckIn",
    TitleResource = "ActivityTitleSharePointCheckIn",
    CategoryResource = "CategoryDocument",
    KeywordsResource = "KeywordsSharePointCheckIn",
    HelpId = 1005104)]
[Activity(
    Id = "checkin",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(CheckInBinder))]
public class CheckInActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string source = p.GetString("SOURCE");
        string url = p.GetString("URL");

        builder.Append(string.Format(R.ActivitySDSharePointCheckIn1, url));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    /// <summary>
    /// A SOURCE file, when given, is uploaded as the new content before the check-in.
    /// </summary>
    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (CheckInBinder)binder;
        // Source and Comment are taken unresolved. CheckinType is passed as its enum member name
        // through ToString, so renaming an enum member changes the text sent.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.CheckIn(settings.Source, settings.RURL, settings.Comment, settings.CheckinType.ToString()), SharePointError.FileNotExist);
    }
}

/// <summary>
/// Checks out one file by URL.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointCheckOut",
    TitleResource = "ActivityTitleSharePointCheckOut",
    CategoryResource = "CategoryDocument",
    KeywordsResource = "KeywordsSharePointCheckOut",
    HelpId = 1005105)]
[Activity(
    Id = "checkout",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(CheckOutBinder))]
public class CheckOutActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string url = p.GetString("URL");

        builder.Append(string.Format(R.ActivitySDSharePointCheckOut, url));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (CheckOutBinder)binder;
        Utilities.Invoke(settings, context, sharePoint => sharePoint.CheckOut(settings.RURL), SharePointError.FileNotExist);
    }
}

/// <summary>
/// Undoes a checkout. The step id is discard_checkout even though the class is named UndoCheckOut.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointUndoCheckOut",
    TitleResource = "ActivityTitleSharePointUndoCheckOut",
    CategoryResource = "CategoryDocument",
    KeywordsResource = "KeywordsSharePointUndoCheckOut",
    HelpId = 1005121)]
[Activity(
    Id = "discard_checkout",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(UndoCheckOutBinder))]
public class UndoCheckOutActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string url = p.GetString("URL");

        builder.Append(string.Format(R.ActivitySDSharePointUndoCheckOut, url));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (UndoCheckOutBinder)binder;
        // This binder spells the property RUrl, while the other file steps use RURL.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.UndoCheckOut(settings.RUrl), SharePointError.FileNotExist);
    }
}

/// <summary>
/// Copies a file inside SharePoint.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointCopyFile",
    TitleResource = "ActivityTitleSharePointCopyFile",
    CategoryResource = "CategoryDocument",
    KeywordsResource = "KeywordsSharePointCopyFile",
    HelpId = 1005106)]
[Activity(
    Id = "copy_file",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(CopyFileBinder))]
public class CopyFileActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string url = p.GetString("URL");
        string destination = p.GetString("DESTINATION");

        builder.Append(string.Format(R.ActivitySDSharePointCopyFile, url, destination));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (CopyFileBinder)binder;
        Utilities.Invoke(settings, context, sharePoint =>
        {
            // The existence check needs the client, so it runs inside the lambda. With
            // EnableOverwrite false, an existing destination throws FileAlreadyExist before Copy
            // is called.
            if (!settings.EnableOverwrite && sharePoint.FileExist(settings.RDestination))
                throw new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist);
            // EnableOverwrite is also handed to Copy, so the flag reaches the copy itself as well
            // as the check above.
            sharePoint.Copy(settings.RURL, settings.RDestination, settings.EnableOverwrite);
        }, SharePointError.FileNotExist);
    }
}

/// <summary>
/// Moves a file inside SharePoint.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointMoveFile",
    TitleResource = "ActivityTitleSharePointMoveFile",
    CategoryResource = "CategoryDocument",
    KeywordsResource = "KeywordsSharePointMoveFile",
    HelpId = 1005135)]
[Activity(
    Id = "move_file",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(MoveFileBinder))]
public class MoveFileActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string url = p.GetString("URL");
        string destination = p.GetString("DESTINATION");

        builder.Append(string.Format(R.ActivitySDSharePointMoveFile, url, destination));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (MoveFileBinder)binder;
        Utilities.Invoke(settings, context, sharePoint =>
        {
            // Every MoveOperation except Overwrite refuses an existing destination before Move is
            // called.
            if (settings.MoveOperation != MoveOperationOptions.Overwrite && sharePoint.FileExist(settings.RDestination))
                throw new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist);
            // The chosen operation is sent as its enum member name.
            sharePoint.Move(settings.RURL, settings.RDestination, settings.MoveOperation.ToString());
        }, SharePointError.FileNotExist);
    }
}

/// <summary>
/// Lists the folders of a library into a dataset.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointGetFolders",
    TitleResource = "ActivityTitleSharePointGetFolders",
    CategoryResource = "CategoryFolder",
    KeywordsResource = "KeywordsSharePointGetFolders",
    HelpId = 1005127)]
[Activity(
    Id = "get_folders",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(GetFoldersBinder))]
public class GetFoldersActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string resultDataset = p.GetString("RESULTDATASET");
        string library = p.GetString("LIBRARY");

        builder.Append(string.Format(R.ActivitySDSharePointGetFolders, library, resultDataset));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (GetFoldersBinder)binder;
        string dataset = settings.RDataset;
        var folders = Utilities.Invoke(settings, context, sharePoint => sharePoint.GetFolders(settings.RLibrary, settings.PreserveColumnNames), SharePointError.WrongTitle);
        // As in GetFiles, a null result becomes an empty zero-column DataSet, so the target
        // dataset is always replaced.
        context.SetDataset(dataset, folders ?? new Types.DataSet(new string[0]));
    }
}

/// <summary>
/// Creates a folder in a library.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointCreateFolder",
    TitleResource = "ActivityTitleSharePointCreateFolder",
    CategoryResource = "CategoryFolder",
    KeywordsResource = "KeywordsSharePointCreateFolder",
    HelpId = 1005107)]
[Activity(
    Id = "create_folder",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(CreateFolderBinder))]
public class CreateFolderActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string url = p.GetString("URL");
        string folderName = p.GetString("FOLDER");
        string library = p.GetString("LIBRARY");

        // The description shows only the folder name and the library.
        builder.Append(string.Format(R.ActivitySDSharePointCreateFolder, folderName, library));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    /// <summary>
    /// The folder is made in the folder at URL when one is given, else at the library's root.
    /// </summary>
    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (CreateFolderBinder)binder;
        // URL is passed unresolved, and an empty value selects the library root as the existing
        // summary says. WrongTitle is the error code.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.CreateFolder(settings.RLibrary, settings.URL, settings.RFolder), SharePointError.WrongTitle);
    }
}

/// <summary>
/// Deletes a folder by the resolved RFolder value.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointDeleteFolder",
    TitleResource = "ActivityTitleSharePointDeleteFolder",
    CategoryResource = "CategoryFolder",
    KeywordsResource = "KeywordsSharePointDeleteFolder",
    HelpId = 1005115)]
[Activity(
    Id = "delete_folder",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(DeleteFolderBinder))]
public class DeleteFolderActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string folderName = p.GetString("FOLDER");

        builder.Append(string.Format(R.ActivitySDSharePointDeleteFolder, folderName));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (DeleteFolderBinder)binder;
        // FolderNotExist is the error code here and in RenameFolder.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.DeleteFolder(settings.RFolder), SharePointError.FolderNotExist);
    }
}

/// <summary>
/// Renames a folder in a library.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointRenameFolder",
    TitleResource = "ActivityTitleSharePointRenameFolder",
    CategoryResource = "CategoryFolder",
    KeywordsResource = "KeywordsSharePointRenameFolder",
    HelpId = 1005139)]
[Activity(
    Id = "rename_folder",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(RenameFolderBinder))]
public class RenameFolderActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string newName = p.GetString("NEWNAME");
        string folderName = p.GetString("FOLDER");
        string library = p.GetString("LIBRARY");

        // The format order is folder, new name, library.
        builder.Append(string.Format(R.ActivitySDSharePointRenameFolder, folderName, newName, library));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    /// <summary>
    /// The folder is found by name in the folder at URL when one is given, else at the library's root.
    /// </summary>
    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (RenameFolderBinder)binder;
        // The arguments go as library, folder, new name, then the unresolved URL last.
        Utilities.Invoke(settings, context, sharePoint => sharePoint.RenameFolder(settings.RLibrary, settings.RFolder, settings.RNewName, settings.URL), SharePointError.FolderNotExist);
    }
}

/// <summary>
/// Lists the site's lists into a dataset.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointGetLists",
    TitleResource = "ActivityTitleSharePointGetLists",
    CategoryResource = "CategoryList",
    KeywordsResource = "KeywordsSharePointGetLists",
    HelpId = 1005130)]
[Activity(
    Id = "get_lists",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(GetListsBinder))]
public class GetListsActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        var builder = new System.Text.StringBuilder();
        string resultDataset = p.GetString("RESULTDATASET");

        builder.Append(string.Format(R.ActivitySDSharePointGetLists, resultDataset));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (GetListsBinder)binder;
        // No SharePointError is passed to Invoke here.
        Utilities.SetDataset(context, settings.RDataset, Utilities.Invoke(settings, context, sharePoint => sharePoint.GetLists()));
    }
}

/// <summary>
/// Creates a list with the chosen template, fields and options.
/// </summary>
[ActivityMetadata(ResourceClass = typeof(R),
    LabelResource = "ActivityLabelSharePointCreateList",
    TitleResource = "ActivityTitleSharePointCreateList",
    CategoryResource = "CategoryList",
    KeywordsResource = "KeywordsSharePointCreateList",
    HelpId = 1005109)]
[Activity(
    Id = "create_list",
    BelongsTo = typeof(SharePointAction),
    BinderType = typeof(CreateListBinder))]
public class CreateListActivity : ActivityInfo
{
    public override string GetStepDescription(AmlParam p)
    {
        string list = p.GetString("LIST");
        // A step without TEMPLATETYPE is described as GenericList. Run instead always uses the
        // binder's TemplateType.
        string templateType = p.Has("TEMPLATETYPE") ? p.GetString("TEMPLATETYPE") : "GenericList";

        var builder = new System.Text.StringBuilder();
        builder.Append(string.Format(R.ActivitySDSharePointCreateList, list, templateType));
        builder.Append(Utilities.GetSessionString(p, Action));
        return builder.ToString();
    }

    public override void Run(GenericBinder binder, IContext context)
    {
        var settings = (CreateListBinder)binder;
        // Enum settings are sent by member name, and each Boolean becomes "yes" or "no". FieldList
        // is copied into a new List with ToList.
        var list = new ListConstruct
        {
            Title = settings.RList,
            Description = settings.Description,
            BaseTemplate = settings.TemplateType.ToString(),
            QuickLaunch = settings.LaunchOption.ToString(),
            Fields = settings.FieldList.ToList(),
            EnableAttachments = settings.EnableAttachments ? "yes" : "no",
            EnableFolderCreation = settings.EnableFolderCreate ? "yes" : "no",
            EnableVersioning = settings.EnableVersioning ? "yes" : "no"
        };
        Utilities.Invoke(settings, context, sharePoint =>
        {
            // The duplicate check and the creation share one Invoke call, so both use the same
            // client. Titles are compared ignoring case, so an existing "Tasks" blocks creating
            // "tasks".
            if (sharePoint.GetListTitles(false).Contains(list.Title, System.StringComparer.OrdinalIgnoreCase))
                throw new ActivityException(SharePointError.ListAlreadyExist, R.ErrorListAlreadyExist);
            // CreateList is reached only when no existing title matched. No SharePointError is
            // given to this Invoke.
            sharePoint.CreateList(list);
        });
    }
}
