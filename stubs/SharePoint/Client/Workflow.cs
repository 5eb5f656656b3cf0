// SharePoint stand-in, written for this project; it is not Microsoft's client library. Workflows
// (2013 subscriptions and instances, 2010 associations through the interop service) and keyword
// search, over the farm model in SharePointStandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using M = SharePointStandIn;

namespace Microsoft.SharePoint.Client.WorkflowServices
{
    public enum WorkflowStatus { NotStarted, Started, Suspended, Canceling, Canceled, Terminated, Completed, NotSpecified, Invalid }

    public class WorkflowServicesManager : ClientObject
    {
        public WorkflowServicesManager(ClientContext context, Web web) : base(context, () => web.Server) { }
        public WorkflowSubscriptionService GetWorkflowSubscriptionService() => Child(() => new WorkflowSubscriptionService(Context, () => Server));
        public WorkflowInstanceService GetWorkflowInstanceService() => Child(() => new WorkflowInstanceService(Context, () => Server));
        public InteropService GetWorkflowInteropService() => Child(() => new InteropService(Context, () => Server));
    }

    public class WorkflowSubscriptionService : ClientObject
    {
        internal WorkflowSubscriptionService(ClientContext context, Func<object> web) : base(context, web) { }
        IEnumerable<M.Workflow> Subscriptions(object web) => ((M.Web)web).Workflows.Where(w => !w.Is2010);
        public WorkflowSubscriptionCollection EnumerateSubscriptions() => new WorkflowSubscriptionCollection(Context, () => Server, Subscriptions);
        public WorkflowSubscriptionCollection EnumerateSubscriptionsByList(Guid listId) => new WorkflowSubscriptionCollection(Context, () => Server, web => Subscriptions(web).Where(w => w.List?.Id == listId));
        public WorkflowSubscription GetSubscription(Guid subscriptionId) => Make<WorkflowSubscription>(() => Subscriptions(Server).FirstOrDefault(w => w.Id == subscriptionId));
    }

    /// <summary>
    /// Only Id and Name are read in this stub; the client library's WorkflowSubscription also
    /// exposes properties such as DefinitionId, Enabled and PropertyDefinitions.
    /// </summary>
    public class WorkflowSubscription : ClientObject
    {
        internal WorkflowSubscription(ClientContext context, Func<object> find) : base(context, find) { }
        public Guid Id => Get<Guid>();
        public string Name => Get<string>();
    }

    public class WorkflowSubscriptionCollection : ClientObjectCollection<WorkflowSubscription>
    {
        internal WorkflowSubscriptionCollection(ClientContext context, Func<object> web, Func<object, IEnumerable> subscriptions) : base(context, web, subscriptions) { }
    }

    public class WorkflowInstance : ClientObject
    {
        internal WorkflowInstance(ClientContext context, Func<object> find) : base(context, find) { }
        public Guid Id => Get<Guid>();
        public WorkflowStatus Status => Get<WorkflowStatus>();
        public DateTime InstanceCreated => Get<DateTime>();
        public DateTime LastUpdated => Get<DateTime>();
        public Guid WorkflowSubscriptionId => Get<Guid>();
    }

    public class WorkflowInstanceCollection : ClientObjectCollection<WorkflowInstance>
    {
        internal WorkflowInstanceCollection(ClientContext context, Func<object> web, Func<object, IEnumerable> instances) : base(context, web, instances) { }
    }

    /// <summary>2013 workflow instances: start, list, and change their status.</summary>
    public class WorkflowInstanceService : ClientObject
    {
        internal WorkflowInstanceService(ClientContext context, Func<object> web) : base(context, web) { }
        static IEnumerable<M.WorkflowInstance> Instances(object web) => ((M.Web)web).WorkflowInstances.Where(i => !i.Workflow.Is2010);
        WorkflowInstanceCollection Collection(Func<M.WorkflowInstance, bool> match) => new WorkflowInstanceCollection(Context, () => Server, web => Instances(web).Where(match));
        public WorkflowInstanceCollection EnumerateInstancesForSite() => Collection(i => i.Workflow.List == null);
        public WorkflowInstanceCollection EnumerateInstancesForListItem(Guid listId, int itemId) => Collection(i => i.Workflow.List?.Id == listId && i.ItemId == itemId);
        public WorkflowInstanceCollection Enumerate(WorkflowSubscription parentSubscription) => Collection(i => i.Workflow == parentSubscription.Model<M.Workflow>());
        public WorkflowInstance GetInstance(Guid instanceId) => Make<WorkflowInstance>(() => Instances(Server).FirstOrDefault(i => i.Id == instanceId));

        public ClientResult<Guid> StartWorkflow(WorkflowSubscription subscription, IDictionary<string, object> payload) =>
            Result(() => Model<M.Web>().StartWorkflow(subscription.Model<M.Workflow>(), 0, payload).Id);

        public ClientResult<Guid> StartWorkflowOnListItem(WorkflowSubscription subscription, int itemId, IDictionary<string, object> payload) =>
            Result(() => Model<M.Web>().StartWorkflow(subscription.Model<M.Workflow>(), itemId, payload).Id);

        public void CancelWorkflow(WorkflowInstance instance) => Do(() => instance.Model<M.WorkflowInstance>().Cancel());
        public void SuspendWorkflow(WorkflowInstance instance) => Do(() => instance.Model<M.WorkflowInstance>().Suspend());
        public void ResumeWorkflow(WorkflowInstance instance) => Do(() => instance.Model<M.WorkflowInstance>().Resume());
        public void TerminateWorkflow(WorkflowInstance instance) => Do(() => instance.Model<M.WorkflowInstance>().Terminate());
    }

    /// <summary>SharePoint 2010 workflows, started by association name and canceled by instance id.</summary>
    public class InteropService : ClientObject
    {
        internal InteropService(ClientContext context, Func<object> web) : base(context, web) { }

        /// <summary>
        /// The correlationId argument is ignored in this stub, while the client library sends it to
        /// the server with the call.
        /// </summary>
        public ClientResult<Guid> StartWorkflow(string associationName, Guid correlationId, Guid listId, Guid itemGuid, IDictionary<string, object> workflowParameters) => Result(() =>
        {
            var web = Model<M.Web>();
            var list = listId == Guid.Empty ? null : web.Lists.FirstOrDefault(l => l.Id == listId) ?? throw M.FarmException.Argument($"List '{listId}' does not exist.");
            var association = (list?.WorkflowAssociations ?? web.WorkflowAssociations).FirstOrDefault(w => M.Node.Same(w.Name, associationName))
                ?? throw M.FarmException.Argument($"The workflow association '{associationName}' does not exist.");
            var item = list?.Items.FirstOrDefault(i => i.UniqueId == itemGuid) ?? (list == null ? null : throw M.FarmException.Argument("Item does not exist. It may have been deleted by another user."));
            return web.StartWorkflow(association, item?.Id ?? 0, workflowParameters).Id;
        });

        public void CancelWorkflow(Guid instanceId) => Do(() => (Model<M.Web>().WorkflowInstances.FirstOrDefault(i => i.Id == instanceId && i.Workflow.Is2010)
            ?? throw M.FarmException.Argument($"The workflow instance {instanceId} does not exist.")).Cancel());
    }
}

namespace Microsoft.SharePoint.Client.Workflow
{
    /// <summary>
    /// Only Id, Name and Description are read in this stub; the client library's
    /// WorkflowAssociation also has properties such as Enabled, BaseId and ListId.
    /// </summary>
    public class WorkflowAssociation : ClientObject
    {
        internal WorkflowAssociation(ClientContext context, Func<object> find) : base(context, find) { }
        public Guid Id => Get<Guid>();
        public string Name => Get<string>();
        public string Description => Get<string>();
    }

    public class WorkflowAssociationCollection : ClientObjectCollection<WorkflowAssociation>
    {
        internal WorkflowAssociationCollection(ClientContext context, Func<object> owner, Func<object, IEnumerable> associations) : base(context, owner, associations) { }
        /// <summary>A missing name gives a null server object.</summary>
        public WorkflowAssociation GetByName(string name) => Find<M.Workflow>(w => M.Node.Same(w.Name, name));
    }
}

namespace Microsoft.SharePoint.Client.Search.Query
{
    public class KeywordQuery
    {
        /// <summary>
        /// The context is ignored in this stub, so the query is a plain object; in the client
        /// library, KeywordQuery is a client object bound to that context.
        /// </summary>
        public KeywordQuery(ClientContext context) { }
        public string QueryText { get; set; }
        public int RowLimit { get; set; } = 10;
        public bool TrimDuplicates { get; set; } = true;
    }

    /// <summary>
    /// Only ResultRows is kept in this stub; the client library's ResultTable also gives TableType,
    /// TotalRows and RowCount.
    /// </summary>
    public class ResultTable
    {
        internal ResultTable(List<Dictionary<string, object>> rows) { ResultRows = rows; }
        public IEnumerable<IDictionary<string, object>> ResultRows { get; }
    }

    public class ResultTableCollection : List<ResultTable>
    {
    }

    public class SearchExecutor : ClientObject
    {
        public SearchExecutor(ClientContext context) : base(context, () => context.Web.Server) { }

        /// <summary>
        /// This stub always returns a single table; SharePoint search can also return other tables,
        /// such as refinement results, beside the relevant results.
        /// </summary>
        public ClientResult<ResultTableCollection> ExecuteQuery(KeywordQuery query) => Result(() => new ResultTableCollection
        {
            new ResultTable(M.Caml.Search(Context.Farm, query.QueryText, query.RowLimit, query.TrimDuplicates)),
        });
    }
}
