/*
 * Tests the site-level activities that name the site with SITEURL instead of a session: audit
 * logs, site collection backup and restore, and user alerts. OnSite builds these steps against the
 * fixture's site, while list and item setup still goes through session "SP" via Steps.Step.
 * Backups go to uniquely named files in the temp folder, and each backup test deletes its file
 * once its checks pass. Alert tests find alerts by title through Alert; Create makes an alert for
 * alice on Documents and then looks up its ID.
 */
using System;
using System.IO;
using System.Linq;
using AutoMate.Core;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.Types;
using Xunit;
using static Tests.Steps;

namespace Tests
{
    public class ServerTests : IClassFixture<SharePointFixture>
    {
        private readonly SharePointFixture sp;

        public ServerTests(SharePointFixture fixture) => sp = fixture;

        /// <summary>
        /// The attributes are pasted in raw after SITEURL, so callers pass ready-quoted
        /// NAME="value" pairs. No SESSION attribute is added.
        /// </summary>
        private string OnSite(string activity, string attributes) =>
            $"<AMSHAREPOINT ACTIVITY=\"{activity}\" SITEURL=\"{sp.SiteUrl}\" {attributes} />";

        private const string Cell = "<CellDataConstruct Name=\"Title\" Value=\"One\" />";

        /// <summary>
        /// A GUID in "N" form (32 hex digits, no dashes) gives a name that no other run or test
        /// uses, so the OVERWRITE checks start from a file that does not exist.
        /// </summary>
        private static string NewFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bak");

        /// <summary>
        /// user is a raw attribute fragment, so one helper can name the user by login or by email
        /// with USERFILTER. It returns null when no alert has the title.
        /// </summary>
        private DataRow Alert(TaskRunner runner, string user, string title) =>
            runner.Ok(OnSite("list_useralerts", $"{user} RESULTDATASET=\"alerts\"")).Datasets["alerts"].Rows.SingleOrDefault(r => (string)r["Title"] == title);

        /// <summary>Creates an alert of alice on Documents and gives its ID.</summary>
        private string Create(TaskRunner runner, string title, string attributes = "")
        {
            runner.Ok(OnSite("create_useralert", $"USER=\"alice\" LIST=\"Documents\" TITLE=\"{title}\" {attributes}"));
            // The ID is found by listing alice's alerts and matching the title, so titles given to
            // Create must differ for each user across the shared fixture.
            return Alert(runner, "USER=\"alice\"", title)["ID"].ToString();
        }

        [Fact]
        public void ListAuditLogsGivesWhenWhoWhatAndWhereOfTheChanges()
        {
            var runner = sp.Open();
            runner.Ok(Step("create_list", "LIST=\"Audited\""));
            runner.Ok(Step("add_listitem", "LIST=\"Audited\"", Cell));
            var log = runner.Ok(OnSite("list_auditlogs", "RESULTDATASET=\"log\"")).Datasets["log"].Rows;
            // Location is the list's server-relative path under /sites/team, the path SiteUrl ends
            // with. Single also asserts that the list's creation is logged only once.
            var list = log.Single(r => (string)r["Event"] == "Create" && (string)r["ItemType"] == "List" && (string)r["Location"] == "/sites/team/Lists/Audited");
            Assert.Equal(SharePointFixture.User, list["User"]);
            Assert.Contains(log, r => (string)r["Event"] == "Create" && (string)r["ItemType"] == "Item" && (string)r["Location"] == "/sites/team/Lists/Audited/1_.000");
            // Occurred must be a DateTime that is later than one minute before the current UTC
            // time.
            Assert.True((DateTime)list["Occurred"] > DateTime.UtcNow.AddMinutes(-1));
            // Port 1 on loopback gives a URL with no site behind it, which this activity must
            // report as WrongUrl.
            runner.Fails("<AMSHAREPOINT ACTIVITY=\"list_auditlogs\" SITEURL=\"http://localhost:1/sites/none\" RESULTDATASET=\"log\" />", SharePointError.WrongUrl);
        }

        [Fact]
        public void BackupSiteWritesTheSiteCollectionToTheFile()
        {
            var file = NewFile();
            sp.Open().Ok(OnSite("backup_site", $"BACKUPFILE=\"{file}\""));
            Assert.True(new FileInfo(file).Length > 0);
            File.Delete(file);
        }

        [Fact]
        public void RestoreSiteBringsTheBackupBackAtANewUrl()
        {
            var runner = sp.Open();
            var (file, copy) = (NewFile(), sp.SiteUrl + "-copy");
            // Kept is created before the backup and deleted after it, so finding it at the copy
            // shows the restore came from the file and not from the live site.
            runner.Ok(Step("create_list", "LIST=\"Kept\""));
            runner.Ok(OnSite("backup_site", $"BACKUPFILE=\"{file}\""));
            runner.Ok(Step("delete_list", "LIST=\"Kept\""));
            runner.Ok(OnSite("restore_site", $"RESTOREURL=\"{copy}\" BACKUPFILE=\"{file}\""));
            // The copy is reached by swapping the site URL inside the custom connection settings,
            // so the step connects to the restored site collection with its own settings.
            var lists = runner.Ok($"<AMSHAREPOINT ACTIVITY=\"get_lists\" {sp.Custom.Replace(sp.SiteUrl, copy)} RESULTDATASET=\"lists\" />");
            Assert.Contains("Kept", lists.Column("lists", "Title"));
            File.Delete(file);
        }

        [Fact]
        public void BackupAndRestoreReplaceAnExistingFileOrSiteOnlyWithOverwrite()
        {
            var runner = sp.Open();
            var (file, copy) = (NewFile(), sp.SiteUrl + "-again");
            runner.Ok(OnSite("backup_site", $"BACKUPFILE=\"{file}\" OVERWRITE=\"no\""));
            // With OVERWRITE="no", a second backup to the same file fails with FileAlreadyExist.
            // Leaving OVERWRITE out replaces the file.
            runner.Fails(OnSite("backup_site", $"BACKUPFILE=\"{file}\" OVERWRITE=\"no\""), SharePointError.FileAlreadyExist);
            runner.Ok(OnSite("backup_site", $"BACKUPFILE=\"{file}\""));
            runner.Ok(OnSite("restore_site", $"RESTOREURL=\"{copy}\" BACKUPFILE=\"{file}\" OVERWRITE=\"no\""));
            // Restore follows the same pattern, but an existing target site comes back as SPError
            // whose message says it already exists.
            var refused = runner.Fails(OnSite("restore_site", $"RESTOREURL=\"{copy}\" BACKUPFILE=\"{file}\" OVERWRITE=\"no\""), SharePointError.SPError);
            Assert.Contains("already exists", refused.Message);
            runner.Ok(OnSite("restore_site", $"RESTOREURL=\"{copy}\" BACKUPFILE=\"{file}\""));
            File.Delete(file);
        }

        [Fact]
        public void RestoreSiteTakesTheNamedContentDatabaseAndNeedsTheBackupFile()
        {
            var runner = sp.Open();
            var file = NewFile();
            runner.Ok(OnSite("backup_site", $"BACKUPFILE=\"{file}\""));
            // WSS_Content is a content database the farm has. An unknown name comes back as
            // SPError, and its message carries that name.
            runner.Ok(OnSite("restore_site", $"RESTOREURL=\"{sp.SiteUrl}-db\" BACKUPFILE=\"{file}\" CONTENTDATABASE=\"WSS_Content\""));
            var unknown = runner.Fails(OnSite("restore_site", $"RESTOREURL=\"{sp.SiteUrl}-db\" BACKUPFILE=\"{file}\" CONTENTDATABASE=\"Missing\""), SharePointError.SPError);
            Assert.Contains("Missing", unknown.Message);
            File.Delete(file);
            // The backup file is deleted first, so a missing file is the only fault in this step,
            // and it must be reported as FileNotExist.
            runner.Fails(OnSite("restore_site", $"RESTOREURL=\"{sp.SiteUrl}-db\" BACKUPFILE=\"{file}\""), SharePointError.FileNotExist);
        }

        [Fact]
        public void CreateUserAlertWatchesAListOrOneOfItsItems()
        {
            var runner = sp.Open();
            runner.Ok(Step("create_list", "LIST=\"Watched\""));
            runner.Ok(Step("add_listitem", "LIST=\"Watched\"", Cell));
            // This alert gives only the required values, so the row read back shows the defaults
            // Email, All and Immediate. The next alert sets every option and watches item 1.
            runner.Ok(OnSite("create_useralert", "USER=\"alice\" LIST=\"Watched\" TITLE=\"On list\""));
            runner.Ok(OnSite("create_useralert", "USER=\"alice\" LIST=\"Watched\" ITEMID=\"1\" TITLE=\"On item\" TYPE=\"sms\" EVENT=\"modify\" FREQUENCY=\"daily\""));
            var onList = Alert(runner, "USER=\"alice\"", "On list");
            var onItem = Alert(runner, "USER=\"alice\"", "On item");
            // An alert on a whole list has no item, so its Item cell is null.
            Assert.Null(onList["Item"]);
            Assert.Equal("Watched Email All Immediate", string.Join(" ", onList["List"], onList["Delivery"], onList["Event"], onList["Frequency"]));
            Assert.Equal("1 Sms Modify Daily", string.Join(" ", onItem["Item"], onItem["Delivery"], onItem["Event"], onItem["Frequency"]));
            runner.Fails(OnSite("create_useralert", "USER=\"alice\" LIST=\"Nowhere\" TITLE=\"x\""), SharePointError.WrongTitle);
            // An item ID the list lacks is ItemNotExist; a list title the site lacks, just above,
            // is WrongTitle.
            runner.Fails(OnSite("create_useralert", "USER=\"alice\" LIST=\"Watched\" ITEMID=\"99\" TITLE=\"x\""), SharePointError.ItemNotExist);
        }

        [Fact]
        public void AlertStepsFindTheUserByLoginOrByEmail()
        {
            // bob is added to the farm's site together with an email address, so steps can find
            // him either by login or by email.
            sp.Farm.FindWeb(sp.SiteUrl).Site.EnsureUser("bob", "Bob", "bob@example.com");
            var runner = sp.Open();
            runner.Ok(OnSite("create_useralert", "USER=\"bob@example.com\" USERFILTER=\"email\" LIST=\"Documents\" TITLE=\"Bob's\""));
            Assert.NotNull(Alert(runner, "USER=\"bob\"", "Bob's"));
            Assert.NotNull(Alert(runner, "USER=\"bob@example.com\" USERFILTER=\"email\"", "Bob's"));
            // Without USERFILTER the value is taken as a login. No login equals that email
            // address, so the step fails with SPError.
            runner.Fails(OnSite("list_useralerts", "USER=\"bob@example.com\" RESULTDATASET=\"alerts\""), SharePointError.SPError);
        }

        [Fact]
        public void UpdateUserAlertChangesOnlyWhatTheStepSets()
        {
            var runner = sp.Open();
            var id = Create(runner, "Before", "TYPE=\"sms\" EVENT=\"add\" FREQUENCY=\"daily\"");
            // Only FREQUENCY is given, so delivery and event keep the sms and add values set at
            // creation.
            runner.Ok(OnSite("update_useralert", $"USER=\"alice\" ID=\"{id}\" FREQUENCY=\"weekly\""));
            var row = Alert(runner, "USER=\"alice\"", "Before");
            Assert.Equal("Sms Add Weekly", string.Join(" ", row["Delivery"], row["Event"], row["Frequency"]));
            // This update leaves frequency out, so it stays weekly while title, delivery and event
            // change.
            runner.Ok(OnSite("update_useralert", $"USER=\"alice\" ID=\"{id}\" TITLE=\"After\" TYPE=\"email\" EVENT=\"delete\""));
            row = Alert(runner, "USER=\"alice\"", "After");
            Assert.Equal("Email Delete Weekly", string.Join(" ", row["Delivery"], row["Event"], row["Frequency"]));
        }

        [Fact]
        public void DeleteUserAlertRemovesTheAlertAndAnUnknownIdIsItemNotExist()
        {
            var runner = sp.Open();
            var id = Create(runner, "Doomed");
            runner.Ok(OnSite("delete_useralert", $"USER=\"alice\" ID=\"{id}\""));
            Assert.Null(Alert(runner, "USER=\"alice\"", "Doomed"));
            runner.Fails(OnSite("delete_useralert", $"USER=\"alice\" ID=\"{id}\""), SharePointError.ItemNotExist);
            // An ID that is not a number is reported as ItemNotExist as well, the same as an alert
            // that was deleted.
            runner.Fails(OnSite("update_useralert", "USER=\"alice\" ID=\"not-an-id\" TITLE=\"x\""), SharePointError.ItemNotExist);
        }
    }
}
