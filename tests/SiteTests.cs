/*
 * Tests the sub-site activities, checking results both in the datasets the steps fill and directly
 * in the farm's root web. FarmTests gives derived classes the shared fixture and Root, and Root is
 * looked up again on every read, so it shows what earlier steps changed. WithSite creates a
 * sub-site whose URL is its lowercased title, so tests address it by that segment.
 */
using System.Linq;
using AutoMate.Plugins.SharePoint.Actions;
using SharePointStandIn;
using Xunit;
using static Tests.Steps;

namespace Tests
{
    /// <summary>Tests that run steps on session "SP" of the fixture's farm and look into its root web.</summary>
    public abstract class FarmTests : IClassFixture<SharePointFixture>
    {
        protected readonly SharePointFixture sp;

        protected FarmTests(SharePointFixture fixture) => sp = fixture;

        protected Web Root => sp.Farm.FindWeb(sp.SiteUrl);
    }

    public class SiteTests : FarmTests
    {
        public SiteTests(SharePointFixture fixture) : base(fixture) { }

        private AutoMate.Core.TaskRunner WithSite(string title, string attributes = "")
        {
            var runner = sp.Open();
            runner.Ok(Step("create_site", $"TITLE=\"{title}\" URL=\"{title.ToLowerInvariant()}\" {attributes}"));
            return runner;
        }

        [Fact]
        public void CreateSiteMakesTheSubSiteFromTheChosenTemplateAndGivesItsRow()
        {
            var runner = sp.Open();
            // The template is given as label and id. The web must end up with STS#1, the given
            // description and, with LANGUAGE left out, language 1033.
            var result = runner.Ok(Step("create_site", "TITLE=\"Plans\" URL=\"plans\" DESC=\"Roadmap\" TEMPLATETYPE=\"Blank Site : STS#1\" RESULTDATASET=\"site\""));
            Assert.Equal("/sites/team/plans", result.Column("site", "Url").Single());
            var web = Root.Webs.Single(w => w.Title == "Plans");
            Assert.Equal(("STS#1", 1033, "Roadmap"), (web.WebTemplate, web.Language, web.Description));
            // A URL that Plans already uses is refused with SPError, even under another title.
            runner.Fails(Step("create_site", "TITLE=\"Again\" URL=\"plans\""), SharePointError.SPError);
        }

        [Fact]
        public void CreateSiteTakesTheLanguageByItsLabelOrByANumberThatHasNone()
        {
            WithSite("German", "LANGUAGE=\"1031\"");
            // A number such as 1234, which the test name counts as having no label, must still be
            // stored as given.
            WithSite("Custom", "LANGUAGE=\"1234\"");
            Assert.Equal(1031, Root.Webs.Single(w => w.Title == "German").Language);
            Assert.Equal(1234, Root.Webs.Single(w => w.Title == "Custom").Language);
        }

        [Fact]
        public void GetSitesListsTheSubSites() =>
            Assert.Contains("Listed", WithSite("Listed").Ok(Step("get_sites", "RESULTDATASET=\"sites\"")).Column("sites", "Title"));

        [Fact]
        public void UpdateSiteChangesWhatTheStepSetsAndAMissingSiteIsWrongUrl()
        {
            var runner = WithSite("Renamed", "DESC=\"Kept\"");
            // Only TITLE is set, so the description given at creation must survive.
            runner.Ok(Step("update_site", "URL=\"renamed\" TITLE=\"New\""));
            var web = Root.Webs.Single(w => w.ServerRelativeUrl == "/sites/team/renamed");
            Assert.Equal(("New", "Kept"), (web.Title, web.Description));
            runner.Fails(Step("update_site", "URL=\"nowhere\" TITLE=\"x\""), SharePointError.WrongUrl);
        }

        [Fact]
        public void DeleteSiteRemovesTheSubSiteAndAMissingSiteIsWrongUrl()
        {
            var runner = WithSite("Temp");
            // delete_site takes an absolute URL here. The relative "temp" afterwards is reported
            // as WrongUrl because the site is gone.
            runner.Ok(Step("delete_site", $"URL=\"{sp.SiteUrl}/temp\""));
            Assert.DoesNotContain(Root.Webs, w => w.Title == "Temp");
            runner.Fails(Step("delete_site", "URL=\"temp\""), SharePointError.WrongUrl);
        }

        [Fact]
        public void SearchSitesFindsTheContentTheTaskMade()
        {
            // The query is in lower case and the description is not, so the search must match
            // regardless of case. The single hit is the sub-site's absolute URL.
            var hits = WithSite("Zephyr", "DESC=\"Wind tunnel\"").Ok(Step("search_sites", "QUERY=\"wind tunnel\" RESULTDATASET=\"hits\""));
            Assert.Equal($"{sp.SiteUrl}/zephyr", hits.Column("hits", "Path").Single());
        }
    }
}
