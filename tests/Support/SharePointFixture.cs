using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using AutoMate.Core;
using AutoMate.Core.Actions;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;
using SharePointStandIn;
using Xunit;

namespace Tests
{
    /// <summary>A stand-in farm on a free loopback port, and task runners that reach it through the host stand-in.</summary>
    public sealed class SharePointFixture : IDisposable
    {
        public const string User = "alice";
        public const string Password = "Secret-1";

        public SharePointFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SiteUrl = $"http://localhost:{port}/sites/team";
            Farm = Farm.Start(SiteUrl, User, Password);
        }

        public string SiteUrl { get; }

        public Farm Farm { get; }

        /// <summary>The connection settings of a step that brings its own (provider custom).</summary>
        public string Custom => $"SITE=\"{SiteUrl}\" AUTHTYPE=\"basic\" USERNAME=\"{User}\" PASSWORD=\"{Password}\"";

        /// <summary>A runner whose task has opened session "SP" on the farm.</summary>
        public TaskRunner Open()
        {
            var runner = new TaskRunner(ActionCatalog.Load(typeof(SharePointAction).Assembly).Single());
            runner.Ok($"<AMSHAREPOINT ACTIVITY=\"create_session\" SESSION=\"SP\" {Custom} />");
            return runner;
        }

        public void Dispose() => Farm.Dispose();
    }

    public static class Steps
    {
        /// <summary>The AML of one step on the given session.</summary>
        public static string Step(string activity, string attributes, string children = "", string session = "SP") =>
            $"<AMSHAREPOINT ACTIVITY=\"{activity}\" SESSION=\"{session}\" {attributes}>{children}</AMSHAREPOINT>";

        /// <summary>Runs one step, which must succeed.</summary>
        public static StepResult Ok(this TaskRunner runner, string aml)
        {
            var result = runner.Run(AmlParam.Parse(aml));
            Assert.True(result.Error == null, result.Error?.ToString());
            return result;
        }

        /// <summary>Runs one step, which must fail with the given error.</summary>
        public static ActivityException Fails(this TaskRunner runner, string aml, SharePointError error)
        {
            var result = runner.Run(AmlParam.Parse(aml));
            var failure = Assert.IsType<ActivityException>(result.Error);
            Assert.Equal(error, failure.Code);
            return failure;
        }

        /// <summary>The values of one column of a dataset the step set.</summary>
        public static string[] Column(this StepResult result, string dataset, string column) =>
            result.Datasets[dataset].Rows.Select(r => Convert.ToString(r[column])).ToArray();
    }
}
