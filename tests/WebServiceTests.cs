/*
 * Runs the same kinds of steps as the other classes, but through a session "S7" whose settings add
 * VERSION="sharepoint2007", so the plugin goes through that server version's path. Most setup
 * works directly on the farm's objects (AddList, AddItem, Put, Attached), and most results are
 * read back from the farm, so each test sees what a step changed on the server itself. Open takes
 * the fixture's runner, which already holds SP, and adds S7. The local Step aims every step at S7,
 * while some tests pass per-step settings to check the same version without a session.
 */
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using AutoMate.Core;
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using SharePointStandIn;
using Xunit;

namespace Tests
{
    /// <summary>The steps on a session of server version SharePoint 2007 (WebServiceClient over the InSP stand-in).</summary>
    public class WebServiceTests : IClassFixture<SharePointFixture>
    {
        /// <summary>
        /// The library path is shared with FileTests, whose Remote helper lists files under it.
        /// </summary>
        private const string Docs = FileTests.Docs;
        private readonly SharePointFixture sp;

        public WebServiceTests(SharePointFixture fixture) => sp = fixture;

        /// <summary>
        /// The password parameter lets tests build the same settings with a wrong password.
        /// Replacing SiteUrl in the result changes only the site.
        /// </summary>
        private string Settings(string password = SharePointFixture.Password) =>
            $"SITE=\"{sp.SiteUrl}\" VERSION=\"sharepoint2007\" AUTHTYPE=\"basic\" USERNAME=\"{SharePointFixture.User}\" PASSWORD=\"{password}\"";

        /// <summary>A runner whose task has opened session "S7" on the farm as a SharePoint 2007 server.</summary>
        private TaskRunner Open()
        {
            var runner = sp.Open();
            runner.Ok($"<AMSHAREPOINT ACTIVITY=\"create_session\" SESSION=\"S7\" {Settings()} />");
            return runner;
        }

        /// <summary>
        /// This overload hides Steps.Step, so every unqualified Step call in this class targets
        /// session S7 rather than SP.
        /// </summary>
        private static string Step(string activity, string attributes, string children = "") =>
            Steps.Step(activity, attributes, children, "S7");

        private static string Cell(string name, string value) => $"<CellDataConstruct Name=\"{name}\" Value=\"{value}\" />";

        private Web Web => sp.Farm.FindWeb(sp.SiteUrl);

        /// <summary>
        /// as gives null when the entry is missing or is not a file, so Text on such a path throws.
        /// </summary>
        private SharePointStandIn.File File(string url) => sp.Farm.FindEntry(url) as SharePointStandIn.File;

        /// <summary>
        /// Decodes the stored bytes as UTF-8, the encoding Put and Attached use to write them.
        /// </summary>
        private string Text(string url) => Encoding.UTF8.GetString(File(url).Bytes);

        /// <summary>Puts files (paths below the library) into it, each holding its own path.</summary>
        private TaskRunner Put(params string[] paths)
        {
            foreach (var path in paths)
            {
                var parts = path.Split('/');
                // For "list7/in/y.txt" the parts are list7, in and y.txt. Aggregate starts at the
                // library folder, goes through AddFolder for list7 and then in, and adds y.txt to
                // the last folder with the whole path as its bytes; download and copy tests
                // compare against that content.
                parts.Take(parts.Length - 1).Aggregate(Web.GetFolder(Docs), (folder, name) => folder.AddFolder(name))
                    .AddFile(parts.Last(), Encoding.UTF8.GetBytes(path), true);
            }
            // The files are placed before the runner opens, so the session starts with them
            // already present.
            return Open();
        }

        /// <summary>A list with one item that has the attachment note.txt.</summary>
        private TaskRunner Attached(string list)
        {
            // The list is empty when the item is added, so this item is the one the attachment
            // steps address as ID 1.
            var item = Web.AddList(list, "", 100).AddItem(null, false, null);
            item.AddAttachment("note.txt", Encoding.UTF8.GetBytes("attached"));
            return Open();
        }

        [Fact]
        public void ASessionOfThisVersionSignsInAndKeepsItsVersion()
        {
            var runner = Open();
            // Besides the stored version, a wrong password must give UnAuthorized and an
            // unreachable port must give ConnectionFailed.
            Assert.Equal(ServerType.SharePoint2007, Assert.IsType<ServerConstruct>(runner.Context.Sessions["S7"]).Version);
            runner.Fails($"<AMSHAREPOINT ACTIVITY=\"create_session\" SESSION=\"BAD\" {Settings("wrong")} />", SharePointError.UnAuthorized);
            runner.Fails($"<AMSHAREPOINT ACTIVITY=\"create_session\" SESSION=\"BAD\" {Settings().Replace(sp.SiteUrl, "http://localhost:1/sites/team")} />", SharePointError.ConnectionFailed);
            // A step that carries its own 2007 settings works without a session.
            Assert.Contains("Documents", runner.Ok($"<AMSHAREPOINT ACTIVITY=\"get_lists\" {Settings()} RESULTDATASET=\"lists\" />").Column("lists", "Title"));
        }

        [Fact]
        public void WhatThisVersionDoesNotOfferIsActivityNotSupported()
        {
            var runner = Open();
            // Group creation through S7 and view deletion through per-step settings both fail with
            // ActivityNotSupported, however the connection is given.
            runner.Fails(Step("create_group", "TITLE=\"Auditors\""), SharePointError.ActivityNotSupported);
            runner.Fails($"<AMSHAREPOINT ACTIVITY=\"delete_view\" {Settings()} LIST=\"Documents\" VIEW=\"All Documents\" />", SharePointError.ActivityNotSupported);
        }

        [Fact]
        public void GetListsAndDescribeListGiveTheListsAndTheirColumns()
        {
            var runner = Open();
            Assert.Contains("Documents", runner.Ok(Step("get_lists", "RESULTDATASET=\"lists\"")).Column("lists", "Title"));
            var fields = runner.Ok(Step("describe_list", "LIST=\"Documents\" RESULTDATASET=\"fields\"")).Datasets["fields"].Rows;
            // Type is the field's type name, which must read File for FileLeafRef.
            Assert.Equal("File", fields.Single(r => (string)r["InternalName"] == "FileLeafRef")["Type"]);
        }

        [Fact]
        public void CreateListMakesTheListWithItsColumnsAndRefusesATitleInUse()
        {
            var runner = Open();
            // The same step runs twice. The first run creates the list with versioning and a
            // Number column, and the second hits the title now in use.
            string step = Step("create_list", "LIST=\"Orders7\" ENABLEVERSIONING=\"yes\"", "<ColumnConstruct SchemaXml=\"&lt;Field Type='Number' DisplayName='Amount' Name='Amount' /&gt;\" />");
            runner.Ok(step);
            Assert.True(Web.GetList("Orders7").EnableVersioning);
            Assert.Equal("Number", Web.GetList("Orders7").FieldOf("Amount").TypeAsString);
            runner.Fails(step, SharePointError.ListAlreadyExist);
        }

        [Fact]
        public void UpdateListRenamesTheListLastAndChangesItsColumns()
        {
            var runner = Open();
            // Old is added directly, so REMOVECOLUMNS has a column that is not from the base type
            // to drop.
            Web.AddList("Draft7", "", 100).AddField("<Field Type='Text' Name='Old' />", false);
            runner.Ok(Step("update_list", "LIST=\"Draft7\" NEWTITLE=\"Final7\" DESC=\"Kept\" QUICKLAUNCH=\"off\" REMOVECOLUMNS=\"Old\"", "<ColumnConstruct SchemaXml=\"&lt;Field Type='Text' Name='Owner' /&gt;\" />"));
            // Description and quick launch are read from the list found by its new title, so every
            // change must land on the renamed list.
            var list = Web.GetList("Final7");
            Assert.Equal(("Kept", false), (list.Description, list.OnQuickLaunch));
            // Owner must be the only column left that is not from the base type: Old is gone and
            // the new column is added.
            Assert.Equal(new[] { "Owner" }, list.Fields.Where(f => !f.FromBaseType).Select(f => f.InternalName));
        }

        [Fact]
        public void DeleteListRemovesTheListAndAnUnknownTitleIsWrongTitle()
        {
            var runner = Open();
            Web.AddList("Scratch7", "", 100);
            runner.Ok(Step("delete_list", "LIST=\"Scratch7\""));
            Assert.DoesNotContain(Web.Lists, l => l.Title == "Scratch7");
            // The second delete of the same title finds nothing and reports WrongTitle.
            runner.Fails(Step("delete_list", "LIST=\"Scratch7\""), SharePointError.WrongTitle);
        }

        [Fact]
        public void AddListItemStoresTheCellsAndUpdateListItemChangesThem()
        {
            var runner = Open();
            Web.AddList("Notes7", "", 100);
            runner.Ok(Step("add_listitem", "LIST=\"Notes7\"", Cell("Title", "First")));
            // The first item of the empty list is ID 1. ID 9 does not exist, so the last step
            // fails.
            runner.Ok(Step("update_listitem", "LIST=\"Notes7\" ID=\"1\"", Cell("Title", "Changed")));
            Assert.Equal("Changed", Web.GetList("Notes7").GetItem(1)["Title"]);
            runner.Fails(Step("update_listitem", "LIST=\"Notes7\" ID=\"9\"", Cell("Title", "x")), SharePointError.ItemNotExist);
        }

        /// <summary>Without a query, items come page by page (the default view's 30 rows) until the marker ends.</summary>
        [Fact]
        public void GetListItemsAndRemoveListItemGoThroughEveryPageOrTheQuerysItems()
        {
            var runner = Open();
            var list = Web.AddList("Paged7", "", 100);
            // Items 1 to 4 get "drop" and 31 items get "keep". With 35 items, more than the
            // default view's 30 rows, a count of 35 needs the step to follow the page marker past
            // the first page.
            foreach (var i in Enumerable.Range(1, 35)) list.AddItem(null, false, null).Update(new System.Collections.Generic.Dictionary<string, object> { ["Title"] = i < 5 ? "drop" : "keep" });
            Assert.Equal(35, runner.Ok(Step("get_listitems", "LIST=\"Paged7\" RESULTDATASET=\"items\"")).Datasets["items"].Rows.Count);
            // ID takes a comma-separated list. 35 and 34 are keep items, so 33 items remain.
            runner.Ok(Step("remove_listitem", "LIST=\"Paged7\" ID=\"35,34\""));
            string query = SecurityElement.Escape("<View><Query><Where><Eq><FieldRef Name='Title'/><Value Type='Text'>drop</Value></Eq></Where></Query></View>");
            runner.Ok(Step("remove_listitem", $"LIST=\"Paged7\" QUERY=\"{query}\""));
            // The query then removes the four drop items: 35 - 2 - 4 = 29.
            Assert.Equal(29, list.ItemCount);
            // Re-running the drop query must give an empty dataset that still exists.
            Assert.Empty(runner.Ok(Step("get_listitems", $"LIST=\"Paged7\" QUERY=\"{query}\" RESULTDATASET=\"none\"")).Datasets["none"].Rows);
        }

        [Fact]
        public void UploadFileSendsOneFileUnderItsOwnNameAndRefusesAnExistingOne()
        {
            var runner = Open();
            using (var temp = new TempFolder())
            {
                // temp.Write gives the local path used as SOURCE. Running the same step a second
                // time finds Report.txt already there and fails with FileAlreadyExist.
                string step = Step("upload_file", $"UPLOADTYPE=\"single\" SOURCE=\"{temp.Write("Report.txt", "first")}\" URL=\"{Docs}/Report.txt\"");
                runner.Ok(step);
                runner.Fails(step, SharePointError.FileAlreadyExist);
            }
            Assert.Equal("Report.txt", File(Docs + "/Report.txt").Name);
        }

        [Fact]
        public void UploadFilesMakesTheFoldersAndSendsTheTree()
        {
            var runner = Open();
            using (var temp = new TempFolder("a.txt", "b.log", "sub/deep/c.txt"))
                runner.Ok(Step("upload_file", $"UPLOADTYPE=\"multiple\" SOURCE=\"{temp.Root}/*.txt\" DEST=\"Documents/up7/in\" SUBFOLDERS=\"yes\" KEEPFOLDERSTRUCT=\"yes\""));
            Assert.Equal(new[] { "in/a.txt", "in/sub/deep/c.txt" }, FileTests.Remote(sp, Docs + "/up7"));
        }

        [Fact]
        public void GetFilesAndGetFoldersListEveryLevel()
        {
            var runner = Put("list7/x.txt", "list7/in/y.txt");
            // Both listings reach the nested level: y.txt inside list7/in, and the in folder
            // itself.
            Assert.Contains(Docs + "/list7/in/y.txt", runner.Ok(Step("get_files", "LIBRARY=\"Documents\" RESULTDATASET=\"files\"")).Column("files", "FileReference"));
            Assert.Contains(Docs + "/list7/in", runner.Ok(Step("get_folders", "LIBRARY=\"Documents\" RESULTDATASET=\"folders\"")).Column("folders", "FileReference"));
        }

        [Fact]
        public void DownloadFileFetchesOneFile()
        {
            var runner = Put("one7/One.txt");
            using (var temp = new TempFolder())
            {
                // The local root is created before the step so that the destination folder exists.
                Directory.CreateDirectory(temp.Root);
                runner.Ok(Step("download_file", $"URL=\"{Docs}/one7/One.txt\" DESTINATION=\"{temp.Root}/copy.txt\""));
                // The content is the path Put stored in the file.
                Assert.Equal("one7/One.txt", System.IO.File.ReadAllText(temp.Root + "/copy.txt"));
            }
        }

        /// <summary>The remote list takes the mask at the folder's level, or at every level with sub-folders.</summary>
        [Fact]
        public void DownloadFilesFetchesWhatTheMaskTakesAtOneOrEveryLevel()
        {
            var runner = Put("get7/a.txt", "get7/b.log", "get7/sub/c.txt");
            using (var temp = new TempFolder())
            {
                // Without SUBFOLDERS only a.txt, at get7's own level, goes into top. With
                // SUBFOLDERS and KEEPFOLDERSTRUCT, sub/c.txt joins a.txt under all. b.log matches
                // neither mask.
                runner.Ok(Step("download_file", $"DOWNLOADTYPE=\"multiple\" SOURCE=\"Documents/get7/*.txt\" DEST=\"{temp.Root}/top\""));
                runner.Ok(Step("download_file", $"DOWNLOADTYPE=\"multiple\" SOURCE=\"Documents/get7/*.txt\" DEST=\"{temp.Root}/all\" SUBFOLDERS=\"yes\" KEEPFOLDERSTRUCT=\"yes\""));
                Assert.Equal(new[] { "all/a.txt", "all/sub/c.txt", "top/a.txt" }, temp.Files());
            }
        }

        [Fact]
        public void CheckOutCheckInAndDiscardCheckOutChangeTheFilesLock()
        {
            var runner = Put("lock7/doc.txt");
            string url = Docs + "/lock7/doc.txt";
            runner.Ok(Step("checkout", $"URL=\"{url}\""));
            Assert.NotNull(File(url).CheckedOutBy);
            using (var temp = new TempFolder())
                runner.Ok(Step("checkin", $"URL=\"{url}\" SOURCE=\"{temp.Write("new.txt", "edited")}\" COMMENT=\"Reviewed\""));
            Assert.Equal(("Reviewed", "edited"), (File(url).CheckInComment, Text(url)));
            runner.Ok(Step("checkout", $"URL=\"{url}\""));
            // A second checkout followed by a discard leaves the file unlocked again.
            runner.Ok(Step("discard_checkout", $"URL=\"{url}\""));
            Assert.Null(File(url).CheckedOutBy);
            // Discarding again when nothing is checked out is reported as FileNotExist.
            runner.Fails(Step("discard_checkout", $"URL=\"{url}\""), SharePointError.FileNotExist);
        }

        [Fact]
        public void CopyFileCopiesAndReplacesAnExistingTargetOnlyWithOverwrite()
        {
            var runner = Put("copy7/a.txt", "copy7/b.txt");
            // C.txt does not exist yet, so the plain copy succeeds. b.txt does exist, so the copy
            // to it is refused until OVERWRITE is yes.
            runner.Ok(Step("copy_file", $"URL=\"{Docs}/copy7/a.txt\" DESTINATION=\"{Docs}/copy7/C.txt\""));
            runner.Fails(Step("copy_file", $"URL=\"{Docs}/copy7/a.txt\" DESTINATION=\"{Docs}/copy7/b.txt\""), SharePointError.FileAlreadyExist);
            runner.Ok(Step("copy_file", $"URL=\"{Docs}/copy7/a.txt\" DESTINATION=\"{Docs}/copy7/b.txt\" OVERWRITE=\"yes\""));
            Assert.Equal(new[] { "C.txt", "a.txt", "b.txt" }, FileTests.Remote(sp, Docs + "/copy7"));
            // After the overwrite, b.txt holds a.txt's content, which is the path a.txt was
            // created with.
            Assert.Equal("copy7/a.txt", Text(Docs + "/copy7/b.txt"));
        }

        [Fact]
        public void MoveFileRenamesInItsFolderOrMovesIntoASubFolder()
        {
            var runner = Put("move7/a.txt", "move7/b.txt", "move7/sub/keep.txt");
            // a.txt is renamed in its own folder, and b.txt moves into the existing sub folder
            // under a new name, so neither old name is left.
            runner.Ok(Step("move_file", $"URL=\"{Docs}/move7/a.txt\" DESTINATION=\"{Docs}/move7/A2.txt\""));
            runner.Ok(Step("move_file", $"URL=\"{Docs}/move7/b.txt\" DESTINATION=\"{Docs}/move7/sub/B2.txt\""));
            Assert.Equal(new[] { "A2.txt", "sub/B2.txt", "sub/keep.txt" }, FileTests.Remote(sp, Docs + "/move7"));
        }

        [Fact]
        public void DeleteFileRemovesTheFileAndAMissingOneIsFileNotExist()
        {
            var runner = Put("del7/gone.txt");
            runner.Ok(Step("delete_file", $"URL=\"{Docs}/del7/gone.txt\""));
            Assert.Empty(FileTests.Remote(sp, Docs + "/del7"));
            // Deleting the same file again is reported as FileNotExist.
            runner.Fails(Step("delete_file", $"URL=\"{Docs}/del7/gone.txt\""), SharePointError.FileNotExist);
        }

        [Fact]
        public void CreateRenameAndDeleteFolderWorkAtTheLibrarysRootOrInAGivenFolder()
        {
            var runner = Open();
            // Without URL the folder is made and renamed at the library root. With URL, the next
            // steps make and rename one inside that folder.
            runner.Ok(Step("create_folder", "LIBRARY=\"Documents\" FOLDER=\"Made7\""));
            runner.Ok(Step("rename_folder", "LIBRARY=\"Documents\" FOLDER=\"Made7\" NEWNAME=\"Renamed7\""));
            Assert.IsType<Folder>(sp.Farm.FindEntry(Docs + "/Renamed7"));
            runner.Ok(Step("create_folder", $"LIBRARY=\"Documents\" FOLDER=\"Inner7\" URL=\"{Docs}/Renamed7\""));
            runner.Ok(Step("rename_folder", $"LIBRARY=\"Documents\" FOLDER=\"Inner7\" NEWNAME=\"Moved7\" URL=\"{Docs}/Renamed7\""));
            Assert.Equal(new[] { "Moved7" }, Web.GetFolder(Docs + "/Renamed7").Folders.Select(f => f.Name));
            // delete_folder takes the folder's full path, and a second delete of it is reported as
            // FolderNotExist.
            runner.Ok(Step("delete_folder", $"FOLDER=\"{Docs}/Renamed7\""));
            Assert.Null(sp.Farm.FindEntry(Docs + "/Renamed7"));
            runner.Fails(Step("delete_folder", $"FOLDER=\"{Docs}/Renamed7\""), SharePointError.FolderNotExist);
        }

        [Fact]
        public void AddAndGetAttachmentsAttachAndListTheFiles()
        {
            var runner = Attached("Tickets7");
            using (var temp = new TempFolder())
                runner.Ok(Step("add_attachment", $"TITLE=\"Tickets7\" ID=\"1\" ATTACHMENT=\"{temp.Write("more.txt", "more")}\""));
            Assert.Equal(new[] { "more.txt", "note.txt" }, runner.Ok(Step("get_attachments", "TITLE=\"Tickets7\" ID=\"1\" RESULTDATASET=\"att\"")).Column("att", "Name").OrderBy(n => n));
            // An item ID the list lacks is ItemNotExist for get_attachments.
            runner.Fails(Step("get_attachments", "TITLE=\"Tickets7\" ID=\"9\" RESULTDATASET=\"att\""), SharePointError.ItemNotExist);
        }

        [Fact]
        public void DownloadAndDeleteAttachmentFetchAndRemoveIt()
        {
            var runner = Attached("Claims7");
            using (var temp = new TempFolder())
            {
                Directory.CreateDirectory(temp.Root);
                // ATTACHMENT names the attachment on the item, and DESTINATION is the local file
                // it is written to.
                runner.Ok(Step("download_attachment", $"TITLE=\"Claims7\" ID=\"1\" ATTACHMENT=\"note.txt\" DESTINATION=\"{temp.Root}/got.txt\""));
                Assert.Equal("attached", System.IO.File.ReadAllText(temp.Root + "/got.txt"));
            }
            runner.Ok(Step("delete_attachment", "TITLE=\"Claims7\" ID=\"1\" ATTACHMENT=\"note.txt\""));
            Assert.Empty(Web.GetList("Claims7").GetItem(1).Attachments);
            // Deleting an attachment the item no longer has is reported as ItemNotExist.
            runner.Fails(Step("delete_attachment", "TITLE=\"Claims7\" ID=\"1\" ATTACHMENT=\"note.txt\""), SharePointError.ItemNotExist);
        }

        [Fact]
        public void GetSitesListsTheSubSites()
        {
            var runner = Open();
            // get_sites must return exactly this one title, so no other test in this class may add
            // a sub-site to the fixture's root web.
            Web.AddWeb("sub7", "Sub Seven", "", 0, "STS#0", true);
            Assert.Equal(new[] { "Sub Seven" }, runner.Ok(Step("get_sites", "RESULTDATASET=\"sites\"")).Column("sites", "Title"));
        }
    }
}
