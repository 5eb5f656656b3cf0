using System;
using System.Linq;
using AutoMate.Core;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Plugins.SharePoint.Data;
using AutoMate.Plugins.SharePoint.Actions;
using SharePointStandIn;
using Xunit;
using static Tests.Steps;

namespace Tests
{
    public class WorkflowTests : FarmTests
    {
        public WorkflowTests(SharePointFixture fixture) : base(fixture) { }

        /// <summary>
        /// Guid.Parse throws on a non-Guid id, and Single throws unless exactly one instance
        /// matches, so a bad id returned by Start fails the test here.
        /// </summary>
        private WorkflowInstance Instance(string id) => Root.WorkflowInstances.Single(i => i.Id == Guid.Parse(id));

        /// <summary>
        /// Extra attributes go after RESULTVARIABLE, which lets callers add LIST and ITEMID. The
        /// parameters text becomes the step's inner parameter XML. The cast assumes the "run"
        /// variable holds a string.
        /// </summary>
        private static string Start(TaskRunner runner, string name = "Site Review", string attributes = "", string parameters = "") =>
            (string)runner.Ok(Step("start_workflow", $"WORKFLOWNAME=\"{name}\" RESULTVARIABLE=\"run\" {attributes}", parameters)).Variables["run"];

        [Fact]
        public void GetWorkflowsListsTheSitesOrTheListsWorkflows()
        {
            var runner = sp.Open();
            Assert.Contains("Site Notification", runner.Ok(Step("get_workflows", "RESULTDATASET=\"wf\"")).Column("wf", "Name"));
            Assert.Equal(new[] { "Document Review", "Document Notification" }, runner.Ok(Step("get_workflows", "LIST=\"Documents\" RESULTDATASET=\"wf\"")).Column("wf", "Name"));
            // An unknown list title is an error (WrongTitle), not an empty dataset.
            runner.Fails(Step("get_workflows", "LIST=\"Nowhere\" RESULTDATASET=\"wf\""), SharePointError.WrongTitle);
        }

        [Fact]
        public void StartWorkflowGivesTheInstanceIdAndPassesTheParametersAsTheirTypes()
        {
            var runner = sp.Open();
            // Days carries Type Int32 and arrives as the int 5, while Note has no Type and stays
            // the string "7".
            var instance = Instance(Start(runner, parameters: "<Parameter Name=\"Days\" Value=\"5\" Type=\"Int32\" /><Parameter Name=\"Note\" Value=\"7\" />"));
            Assert.Equal(("Site Review", WorkflowStatus.Started), (instance.Workflow.Name, instance.Status));
            Assert.Equal(5, instance.Properties["Days"]);
            Assert.Equal("7", instance.Properties["Note"]);
            runner.Fails(Step("start_workflow", "WORKFLOWNAME=\"Missing\" RESULTVARIABLE=\"run\""), SharePointError.WorkflowNotExist);

            // Parameters deleted in the step and saved back into it stay deleted.
            var step = AmlParam.Parse(Step("start_workflow", "WORKFLOWNAME=\"Site Review\"", "<Parameter Name=\"Days\" Value=\"5\" />"));
            // Load runs on the step before the parameters are cleared, so Save writes back an
            // edited copy of what the step held.
            var binder = (StartWorkflowBinder)runner.FindActivity(step).CreateBinder();
            binder.Load(step, runner.Context);
            binder.WorkflowParameters.Clear();
            binder.Save(step, runner.Context);
            Assert.Empty(step.GetObjects<Parameter>());
        }

        [Fact]
        public void StartWorkflowRunsAListWorkflowOnTheStepsItem()
        {
            var runner = sp.Open();
            var documents = Root.GetList("Documents");
            // Adding the file creates a list item, and the last item's id is taken as that new
            // item's id.
            documents.RootFolder.AddFile("spec.txt", new byte[] { 1 }, true);
            int item = documents.Items.Last().Id;
            var instance = Instance(Start(runner, "Document Review", $"LIST=\"Documents\" ITEMID=\"{item}\""));
            Assert.Equal(item, instance.ItemId);
        }

        [Fact]
        public void GetWorkflowInstancesTakesTheSitesOrOneWorkflowsInstances()
        {
            var runner = sp.Open();
            string id = Start(runner);
            Assert.Contains(id, runner.Ok(Step("get_workflowinstances", "RESULTDATASET=\"runs\"")).Column("runs", "ID"));
            // SCOPE "id" limits the rows to one workflow, so every WorkflowName checked below must
            // be Site Review.
            var byWorkflow = runner.Ok(Step("get_workflowinstances", $"SCOPE=\"id\" WORKFLOWID=\"{Instance(id).Workflow.Id}\" RESULTDATASET=\"runs\""));
            Assert.Contains(id, byWorkflow.Column("runs", "ID"));
            Assert.All(byWorkflow.Column("runs", "WorkflowName"), name => Assert.Equal("Site Review", name));
            // A WORKFLOWID that is not a Guid fails with InvalidWorkflowID, and list scope with an
            // unknown list fails with WrongTitle.
            runner.Fails(Step("get_workflowinstances", "SCOPE=\"id\" WORKFLOWID=\"abc\" RESULTDATASET=\"runs\""), SharePointError.InvalidWorkflowID);
            runner.Fails(Step("get_workflowinstances", "SCOPE=\"list\" LIST=\"Nowhere\" ITEMID=\"1\" RESULTDATASET=\"runs\""), SharePointError.WrongTitle);
        }

        [Fact]
        public void SuspendWorkflowSuspendsAStartedInstanceOnly()
        {
            var runner = sp.Open();
            string id = Start(runner);
            runner.Ok(Step("suspend_workflow", $"INSTANCEID=\"{id}\""));
            Assert.Equal(WorkflowStatus.Suspended, Instance(id).Status);
            // The instance is now suspended, so a second suspend fails with WorkflowNotExist
            // rather than being ignored.
            runner.Fails(Step("suspend_workflow", $"INSTANCEID=\"{id}\""), SharePointError.WorkflowNotExist);
        }

        [Fact]
        public void ResumeWorkflowRestartsASuspendedInstance()
        {
            var runner = sp.Open();
            string id = Start(runner);
            runner.Ok(Step("suspend_workflow", $"INSTANCEID=\"{id}\""));
            runner.Ok(Step("resume_workflow", $"INSTANCEID=\"{id}\""));
            Assert.Equal(WorkflowStatus.Started, Instance(id).Status);
        }

        [Fact]
        public void TerminateWorkflowEndsTheInstance()
        {
            var runner = sp.Open();
            string id = Start(runner);
            runner.Ok(Step("terminate_workflow", $"INSTANCEID=\"{id}\""));
            Assert.Equal(WorkflowStatus.Terminated, Instance(id).Status);
        }

        [Fact]
        public void CancelWorkflowCancelsA2013OrA2010Instance()
        {
            var runner = sp.Open();
            // Both ids are started before either is canceled, and they come from two different
            // workflows, Site Review and Site Notification.
            foreach (var id in new[] { Start(runner), Start(runner, "Site Notification") })
            {
                runner.Ok(Step("cancel_workflow", $"INSTANCEID=\"{id}\""));
                Assert.Equal(WorkflowStatus.Canceled, Instance(id).Status);
            }
        }

        [Fact]
        public void AnInstanceIdThatIsNoGuidIsInvalidAndAnUnknownOneIsWorkflowNotExist()
        {
            var runner = sp.Open();
            // "42" does not parse as a Guid and fails as InvalidWorkflowInstanceID; a fresh Guid
            // parses but matches no instance and fails as WorkflowNotExist.
            runner.Fails(Step("terminate_workflow", "INSTANCEID=\"42\""), SharePointError.InvalidWorkflowInstanceID);
            runner.Fails(Step("cancel_workflow", $"INSTANCEID=\"{Guid.NewGuid()}\""), SharePointError.WorkflowNotExist);
            runner.Fails(Step("resume_workflow", $"INSTANCEID=\"{Guid.NewGuid()}\""), SharePointError.WorkflowNotExist);
        }
    }
}
