/*
 * Tests session handling: create_session stores a ServerConstruct in the runner's context under
 * the session name, end_session removes it, and a step either names a session or carries its own
 * connection attributes. Failed sign-ins leave no session behind. A missing required attribute
 * comes back as MissingRequiredParameterException naming that attribute.
 */
using System.Linq;
using System.Net;
using System.Net.Security;
using AutoMate.Plugins;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using Xunit;

namespace Tests
{
    public class SessionTests : IClassFixture<SharePointFixture>
    {
        private readonly SharePointFixture sp;

        public SessionTests(SharePointFixture fixture) => sp = fixture;

        [Fact]
        public void CreateSessionSignsInAndKeepsTheSettingsUnderItsName()
        {
            // The fixture's Open already created session SP, so the stored construct shows the
            // settings it was built from.
            var server = Assert.IsType<ServerConstruct>(sp.Open().Context.Sessions["SP"]);
            Assert.Equal(sp.SiteUrl, server.SiteURL);
            Assert.Equal(SharePointFixture.User, server.Username);
        }

        [Fact]
        public void CreateSessionIsRefusedAWrongPasswordAndAnUnknownSite()
        {
            var runner = sp.Open();
            // A wrong password maps to UnAuthorized, and an unknown path on the same host maps to
            // ConnectionFailed.
            runner.Fails($"<AMSHAREPOINT ACTIVITY=\"create_session\" SESSION=\"BAD\" SITE=\"{sp.SiteUrl}\" AUTHTYPE=\"basic\" USERNAME=\"alice\" PASSWORD=\"wrong\" />", SharePointError.UnAuthorized);
            runner.Fails($"<AMSHAREPOINT ACTIVITY=\"create_session\" SESSION=\"BAD\" SITE=\"{sp.SiteUrl}/nowhere\" AUTHTYPE=\"basic\" USERNAME=\"alice\" PASSWORD=\"{SharePointFixture.Password}\" />", SharePointError.ConnectionFailed);
            // Neither failed attempt may leave the BAD session registered.
            Assert.False(runner.Context.Sessions.ContainsKey("BAD"));
        }

        /// <summary>A session that ignores its server's certificate leaves every other host's certificate checked.</summary>
        [Fact]
        public void IgnoringTheServerCertificateHoldsForTheSessionsHostAlone()
        {
            sp.Open().Ok($"<AMSHAREPOINT ACTIVITY=\"create_session\" SESSION=\"IGN\" {sp.Custom} IGNOREINVALIDCERTIFICATE=\"yes\" />");
            // Calls every delegate registered on the process-wide ServicePointManager callback
            // with a chain error and no certificate, and reports whether any of them accepts the
            // request.
            bool Accepted(string url) => ServicePointManager.ServerCertificateValidationCallback.GetInvocationList().Cast<RemoteCertificateValidationCallback>()
                .Any(check => check(WebRequest.Create(url), null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            // Switching the scheme to https keeps the session's host and port, so the session's
            // own callback must accept this request while other hosts stay refused.
            Assert.True(Accepted(sp.SiteUrl.Replace("http:", "https:")));
            Assert.False(Accepted("https://elsewhere.example/"));
        }

        [Fact]
        public void EndSessionDropsTheSessionSoLaterStepsCannotConnect()
        {
            var runner = sp.Open();
            runner.Ok("<AMSHAREPOINT ACTIVITY=\"end_session\" SESSION=\"SP\" />");
            // After end_session the context holds no sessions at all, and a step that still names
            // SP fails with ConnectionFailed.
            Assert.Empty(runner.Context.Sessions);
            runner.Fails("<AMSHAREPOINT ACTIVITY=\"get_lists\" SESSION=\"SP\" RESULTDATASET=\"lists\" />", SharePointError.ConnectionFailed);
        }

        [Fact]
        public void AStepWithItsOwnSettingsConnectsWithoutASession()
        {
            var runner = sp.Open();
            runner.Ok("<AMSHAREPOINT ACTIVITY=\"end_session\" SESSION=\"SP\" />");
            // With SP ended, the step's own settings are enough to connect. Form authentication
            // with a wrong password still fails as UnAuthorized.
            var result = runner.Ok($"<AMSHAREPOINT ACTIVITY=\"get_lists\" {sp.Custom} RESULTDATASET=\"lists\" />");
            Assert.Contains("Documents", result.Column("lists", "Title"));
            runner.Fails($"<AMSHAREPOINT ACTIVITY=\"get_lists\" SITE=\"{sp.SiteUrl}\" AUTHTYPE=\"form\" USERNAME=\"alice\" PASSWORD=\"wrong\" RESULTDATASET=\"lists\" />", SharePointError.UnAuthorized);
        }

        [Fact]
        public void AMissingRequiredValueNamesItsParameter()
        {
            var runner = sp.Open();
            // Run is called directly, not through Ok or Fails, because this error is not an
            // ActivityException.
            var error = runner.Run(AmlParam.Parse("<AMSHAREPOINT ACTIVITY=\"get_lists\" SESSION=\"SP\" />")).Error;
            Assert.Equal("RESULTDATASET", Assert.IsType<MissingRequiredParameterException>(error).ParameterName);
            // Every other attribute create_session requires is given, so PASSWORD must be the one
            // named.
            error = runner.Run(AmlParam.Parse($"<AMSHAREPOINT ACTIVITY=\"create_session\" SESSION=\"X\" SITE=\"{sp.SiteUrl}\" AUTHTYPE=\"basic\" USERNAME=\"alice\" />")).Error;
            Assert.Equal("PASSWORD", Assert.IsType<MissingRequiredParameterException>(error).ParameterName);
        }
    }
}
