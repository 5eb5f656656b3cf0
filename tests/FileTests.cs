/*
 * Drives the file, folder and attachment steps through runners from the shared fixture and checks
 * each outcome by reading the farm's entries directly. TempFolder supplies the local side: it
 * makes files under a fresh folder of the temp path, writing each file's name as its text, which
 * is why many checks expect content equal to a file name. Remote, File and Text read the farm by
 * server-relative URL under Docs. Uploaded and Attached prepare remote content with one runner
 * that the test then keeps using. Each test uses its own folder or list name so that entries left
 * by other tests do not change its listings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using AutoMate.Plugins.SharePoint.Actions;
using Xunit;
using static Tests.Steps;

namespace Tests
{
    /// <summary>A folder of made files under the temp path, deleted on dispose.</summary>
    public sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// Names are written in order, so a repeated name overwrites the earlier file; with no
        /// names nothing is written and Root is never created.
        /// </summary>
        public TempFolder(params string[] files)
        {
            foreach (var file in files) Write(file, file);
        }

        /// <summary>
        /// The GUID in "N" form keeps every instance's folder apart; property initializers run
        /// before the constructor body, so Root is set when the constructor writes.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "sp-files-" + Guid.NewGuid().ToString("N"));

        /// <summary>Writes a file (a relative path with '/' between folders) and gives its full path.</summary>
        public string Write(string name, string text)
        {
            // A nested name such as sub/deep/c.txt needs its parent folders made first; an
            // existing file is overwritten.
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Every file below the folder, as sorted relative paths with '/'.</summary>
        public string[] Files() => Directory.Exists(Root)
            ? Directory.GetFiles(Root, "*", SearchOption.AllDirectories).Select(f => f.Substring(Root.Length + 1).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray()
            : new string[0];

        public void Dispose()
        {
            // An instance whose root was never created has nothing to delete.
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
        }
    }

    public class FileTests : IClassFixture<SharePointFixture>
    {
        /// <summary>
        /// The server-relative URL of the library that steps address by the title Documents.
        /// </summary>
        public const string Docs = "/sites/team/Shared Documents";
        private readonly SharePointFixture sp;

        public FileTests(SharePointFixture fixture) => sp = fixture;

        /// <summary>The files below a folder of the farm, as sorted paths relative to it.</summary>
        public static string[] Remote(SharePointFixture sp, string folder) =>
            (sp.Farm.FindEntry(folder) as SharePointStandIn.Folder)?.Subtree.OfType<SharePointStandIn.File>()
                .Select(f => f.ServerRelativeUrl.Substring(folder.Length + 1)).OrderBy(f => f, StringComparer.Ordinal).ToArray() ?? new string[0];

        /// <summary>
        /// Gives null when the URL is missing or names a folder; Text would then throw, so it is
        /// used only where the file must exist.
        /// </summary>
        private SharePointStandIn.File File(string url) => sp.Farm.FindEntry(url) as SharePointStandIn.File;

        private string Text(string url) => Encoding.UTF8.GetString(File(url).Bytes);

        /// <summary>A runner whose session has uploaded the given made files to the folder.</summary>
        private AutoMate.Core.TaskRunner Uploaded(string folder, params string[] names)
        {
            // The runner is returned rather than discarded, so the step under test runs in the
            // session that uploaded.
            var runner = sp.Open();
            // Subfolders are kept, so sub/c.txt lands at folder/sub/c.txt; the local copies are
            // deleted after the upload, leaving only the remote files.
            using (var temp = new TempFolder(names))
                runner.Ok(Step("upload_file", $"SOURCE=\"{temp.Root}/*\" DEST=\"Documents/{folder}\" SUBFOLDERS=\"yes\" KEEPFOLDERSTRUCT=\"yes\""));
            return runner;
        }

        [Fact]
        public void UploadFileSendsOneFileAndRefusesAnExistingOneUnlessOverwriteIsOn()
        {
            var runner = sp.Open();
            using (var temp = new TempFolder())
            {
                // Write returns the full local path used as SOURCE; a single upload names its
                // target by URL instead of a DEST folder.
                string step = Step("upload_file", $"UPLOADTYPE=\"single\" SOURCE=\"{temp.Write("one.txt", "first")}\" URL=\"{Docs}/one.txt\"");
                runner.Ok(step);
                // Changing the local text shows whether the refused upload touched the remote
                // file: it must still read first.
                temp.Write("one.txt", "second");
                runner.Fails(step, SharePointError.FileAlreadyExist);
                Assert.Equal("first", Text(Docs + "/one.txt"));
                runner.Ok(step.Replace("\">", "\" OVERWRITE=\"yes\">"));
                Assert.Equal("second", Text(Docs + "/one.txt"));
                // A local source that does not exist is FileNotExist.
                runner.Fails(Step("upload_file", $"SOURCE=\"{temp.Root}/none.txt\" URL=\"{Docs}/none.txt\""), SharePointError.FileNotExist);
            }
        }

        [Fact]
        public void UploadFilesSendsTheTreeTheMasksTakeWithItsMetadata()
        {
            var runner = sp.Open();
            using (var temp = new TempFolder("a.txt", "b.log", "skip.txt", "sub/c.txt", "sub/deep/d.txt"))
            {
                // The mask takes .txt files at every level, dropping b.log, and EXCLUDE then
                // removes skip.txt. The second Step argument is a child element setting Title on
                // each uploaded file.
                var result = runner.Ok(Step("upload_file", $"UPLOADTYPE=\"multiple\" SOURCE=\"{temp.Root}/*.txt\" DEST=\"Documents/tree\" SUBFOLDERS=\"yes\" KEEPFOLDERSTRUCT=\"yes\" EXCLUDE=\"skip*\" RESULTDATASET=\"up\"",
                    "<MetatagConstruct Name=\"Title\" Value=\"Report\" />"));
                Assert.Equal(new[] { "a.txt", "sub/c.txt", "sub/deep/d.txt" }, Remote(sp, Docs + "/tree"));
                // OutputFileName holds full server-relative URLs, checked here for the deepest
                // file.
                Assert.Contains(Docs + "/tree/sub/deep/d.txt", result.Column("up", "OutputFileName"));
                Assert.Equal("Report", File(Docs + "/tree/sub/c.txt").Item["Title"]);
            }
        }

        [Fact]
        public void DownloadFileFetchesOneFileAndRefusesAnExistingOneUnlessOverwriteIsOn()
        {
            var runner = Uploaded("single", "one.txt");
            using (var temp = new TempFolder())
            {
                string step = Step("download_file", $"URL=\"{Docs}/single/one.txt\" DESTINATION=\"{temp.Root}/copy.txt\"");
                // An empty TempFolder never creates its root, so the folder is made before
                // DESTINATION points a file into it.
                Directory.CreateDirectory(temp.Root);
                runner.Ok(step);
                // System.IO.File is spelled out because File in this class is the farm lookup; the
                // copy holds one.txt, the text Uploaded wrote.
                Assert.Equal("one.txt", System.IO.File.ReadAllText(temp.Root + "/copy.txt"));
                // The second run finds copy.txt in place and is refused until OVERWRITE is added.
                runner.Fails(step, SharePointError.FileAlreadyExist);
                runner.Ok(step.Replace("\">", "\" OVERWRITE=\"yes\">"));
                runner.Fails(Step("download_file", $"URL=\"{Docs}/single/none.txt\" DESTINATION=\"{temp.Root}/none.txt\""), SharePointError.FileNotExist);
            }
        }

        [Fact]
        public void DownloadFilesFetchesTheTreeTheMaskTakes()
        {
            var runner = Uploaded("fetch", "a.txt", "b.log", "sub/c.txt");
            using (var temp = new TempFolder())
            {
                var result = runner.Ok(Step("download_file", $"DOWNLOADTYPE=\"multiple\" SOURCE=\"Documents/fetch/*.txt\" DEST=\"{temp.Root}\" SUBFOLDERS=\"yes\" KEEPFOLDERSTRUCT=\"yes\" RESULTDATASET=\"down\""));
                Assert.Equal(new[] { "a.txt", "sub/c.txt" }, temp.Files());
                Assert.Equal("sub/c.txt", System.IO.File.ReadAllText(Path.Combine(temp.Root, "sub", "c.txt")));
                // FullName holds each fetched file's server URL; the rows are sorted so their
                // order does not matter.
                Assert.Equal(new[] { Docs + "/fetch/a.txt", Docs + "/fetch/sub/c.txt" }, result.Column("down", "FullName").OrderBy(f => f));
            }
        }

        [Fact]
        public void GetFilesListsTheLibrarysFiles()
        {
            // Files at every depth are listed, each by its FileRef URL.
            var result = Uploaded("listed", "x.txt", "in/y.txt").Ok(Step("get_files", "LIBRARY=\"Documents\" RESULTDATASET=\"files\""));
            Assert.Contains(Docs + "/listed/in/y.txt", result.Column("files", "FileRef"));
            sp.Open().Fails(Step("get_files", "LIBRARY=\"Nowhere\" RESULTDATASET=\"files\""), SharePointError.WrongTitle);
        }

        [Fact]
        public void DeleteFileRemovesTheFileAndAMissingOneIsFileNotExist()
        {
            var runner = Uploaded("del", "gone.txt");
            runner.Ok(Step("delete_file", $"URL=\"{Docs}/del/gone.txt\""));
            // Remote is empty both when the folder is empty and when it is gone, so this shows
            // only that no file is left.
            Assert.Empty(Remote(sp, Docs + "/del"));
            runner.Fails(Step("delete_file", $"URL=\"{Docs}/del/gone.txt\""), SharePointError.FileNotExist);
        }

        [Fact]
        public void CheckOutMarksTheFileAndAMissingOneIsFileNotExist()
        {
            var runner = Uploaded("out", "doc.txt");
            runner.Ok(Step("checkout", $"URL=\"{Docs}/out/doc.txt\""));
            // CheckedOutBy is null until a checkout sets it.
            Assert.NotNull(File(Docs + "/out/doc.txt").CheckedOutBy);
            runner.Fails(Step("checkout", $"URL=\"{Docs}/out/none.txt\""), SharePointError.FileNotExist);
        }

        [Fact]
        public void CheckInStoresTheCommentAndTheNewContent()
        {
            var runner = Uploaded("in", "doc.txt");
            runner.Ok(Step("checkout", $"URL=\"{Docs}/in/doc.txt\""));
            // The new content comes from a local file given as SOURCE.
            using (var temp = new TempFolder())
                runner.Ok(Step("checkin", $"URL=\"{Docs}/in/doc.txt\" SOURCE=\"{temp.Write("new.txt", "edited")}\" COMMENT=\"Reviewed\" CHECKINTYPE=\"major_checkin\""));
            var file = File(Docs + "/in/doc.txt");
            // A check-in ends the checkout, stores COMMENT and replaces the content.
            Assert.Null(file.CheckedOutBy);
            Assert.Equal("Reviewed", file.CheckInComment);
            Assert.Equal("edited", Text(Docs + "/in/doc.txt"));
        }

        [Fact]
        public void DiscardCheckOutReleasesTheFileUnchanged()
        {
            var runner = Uploaded("undo", "doc.txt");
            runner.Ok(Step("checkout", $"URL=\"{Docs}/undo/doc.txt\""));
            runner.Ok(Step("discard_checkout", $"URL=\"{Docs}/undo/doc.txt\""));
            Assert.Null(File(Docs + "/undo/doc.txt").CheckedOutBy);
            // A second discard on the released file is expected to fail with FileNotExist.
            runner.Fails(Step("discard_checkout", $"URL=\"{Docs}/undo/doc.txt\""), SharePointError.FileNotExist);
        }

        [Fact]
        public void CopyFileCopiesAndRefusesAnExistingTargetUnlessOverwriteIsOn()
        {
            var runner = Uploaded("copy", "a.txt", "b.txt");
            runner.Ok(Step("copy_file", $"URL=\"{Docs}/copy/a.txt\" DESTINATION=\"{Docs}/copy/c.txt\""));
            Assert.Equal("a.txt", Text(Docs + "/copy/c.txt"));
            // b.txt already exists, so the copy is refused until OVERWRITE is set; afterwards
            // b.txt holds a.txt's text.
            runner.Fails(Step("copy_file", $"URL=\"{Docs}/copy/a.txt\" DESTINATION=\"{Docs}/copy/b.txt\""), SharePointError.FileAlreadyExist);
            runner.Ok(Step("copy_file", $"URL=\"{Docs}/copy/a.txt\" DESTINATION=\"{Docs}/copy/b.txt\" OVERWRITE=\"yes\""));
            Assert.Equal("a.txt", Text(Docs + "/copy/b.txt"));
        }

        [Fact]
        public void MoveFileMovesAndRefusesAnExistingTargetUnlessTheOperationOverwrites()
        {
            var runner = Uploaded("move", "a.txt", "b.txt", "sub/keep.txt");
            runner.Ok(Step("move_file", $"URL=\"{Docs}/move/a.txt\" DESTINATION=\"{Docs}/move/sub/a.txt\""));
            // Moving b.txt onto the sub/a.txt made by the first move is refused; move_file takes
            // MOVEOPERATION="overwrite" instead of an OVERWRITE flag.
            runner.Fails(Step("move_file", $"URL=\"{Docs}/move/b.txt\" DESTINATION=\"{Docs}/move/sub/a.txt\""), SharePointError.FileAlreadyExist);
            runner.Ok(Step("move_file", $"URL=\"{Docs}/move/b.txt\" DESTINATION=\"{Docs}/move/sub/a.txt\" MOVEOPERATION=\"overwrite\""));
            // Both moved files have left the top level; sub/a.txt now has b.txt's text, and
            // keep.txt is untouched.
            Assert.Equal(new[] { "sub/a.txt", "sub/keep.txt" }, Remote(sp, Docs + "/move"));
            Assert.Equal("b.txt", Text(Docs + "/move/sub/a.txt"));
        }

        [Fact]
        public void GetFoldersListsTheLibrarysFolders()
        {
            var result = Uploaded("tree2", "sub/deep/a.txt").Ok(Step("get_folders", "LIBRARY=\"Documents\" RESULTDATASET=\"folders\""));
            // sub/deep exists only because a file was uploaded into it, yet it is listed like any
            // folder.
            Assert.Contains(Docs + "/tree2/sub/deep", result.Column("folders", "FileRef"));
        }

        [Fact]
        public void CreateFolderMakesTheFolderAtTheRootOrInTheGivenFolder()
        {
            var runner = sp.Open();
            // Without URL the folder is made at the library's root; with URL it is made inside
            // that folder.
            runner.Ok(Step("create_folder", "LIBRARY=\"Documents\" FOLDER=\"made\""));
            runner.Ok(Step("create_folder", $"LIBRARY=\"Documents\" FOLDER=\"inner\" URL=\"{Docs}/made\""));
            Assert.IsType<SharePointStandIn.Folder>(sp.Farm.FindEntry(Docs + "/made/inner"));
            runner.Fails(Step("create_folder", "LIBRARY=\"Nowhere\" FOLDER=\"made\""), SharePointError.WrongTitle);
        }

        [Fact]
        public void RenameFolderRenamesTheFolderWithItsFiles()
        {
            var runner = Uploaded("ren", "old/a.txt");
            // FOLDER is a name within the folder at URL; the file inside moves with it, and
            // renaming old again is FolderNotExist.
            runner.Ok(Step("rename_folder", $"LIBRARY=\"Documents\" FOLDER=\"old\" NEWNAME=\"new\" URL=\"{Docs}/ren\""));
            Assert.Equal(new[] { "new/a.txt" }, Remote(sp, Docs + "/ren"));
            runner.Fails(Step("rename_folder", $"LIBRARY=\"Documents\" FOLDER=\"old\" NEWNAME=\"x\" URL=\"{Docs}/ren\""), SharePointError.FolderNotExist);
        }

        [Fact]
        public void DeleteFolderRemovesTheFolderWithItsFiles()
        {
            var runner = Uploaded("drop", "sub/a.txt", "b.txt");
            // delete_folder takes the full server URL, unlike create_folder and rename_folder; the
            // sibling b.txt stays.
            runner.Ok(Step("delete_folder", $"FOLDER=\"{Docs}/drop/sub\""));
            Assert.Equal(new[] { "b.txt" }, Remote(sp, Docs + "/drop"));
            runner.Fails(Step("delete_folder", $"FOLDER=\"{Docs}/drop/sub\""), SharePointError.FolderNotExist);
        }

        /// <summary>A runner whose session made the list with one item that has the attachment note.txt.</summary>
        private AutoMate.Core.TaskRunner Attached(string list)
        {
            // The list allows attachments, and its first item is expected to get ID 1, which
            // add_attachment addresses with the list title in TITLE.
            var runner = sp.Open();
            runner.Ok(Step("create_list", $"LIST=\"{list}\" ENABLEATTACHMENTS=\"yes\""));
            runner.Ok(Step("add_listitem", $"LIST=\"{list}\"", "<CellDataConstruct Name=\"Title\" Value=\"One\" />"));
            using (var temp = new TempFolder())
                runner.Ok(Step("add_attachment", $"TITLE=\"{list}\" ID=\"1\" ATTACHMENT=\"{temp.Write("note.txt", "attached")}\""));
            return runner;
        }

        [Fact]
        public void AddAttachmentAttachesTheFileAndAMissingItemIsItemNotExist()
        {
            var runner = Attached("Tickets");
            // The attachment is stored in the list's Attachments folder, in a subfolder named by
            // the item ID.
            Assert.Equal("attached", Encoding.UTF8.GetString(((SharePointStandIn.File)sp.Farm.FindEntry("/sites/team/Lists/Tickets/Attachments/1/note.txt")).Bytes));
            // An item ID the list lacks is ItemNotExist.
            using (var temp = new TempFolder())
                runner.Fails(Step("add_attachment", $"TITLE=\"Tickets\" ID=\"9\" ATTACHMENT=\"{temp.Write("x.txt", "x")}\""), SharePointError.ItemNotExist);
        }

        [Fact]
        public void GetAttachmentsListsTheItemsAttachments()
        {
            var runner = Attached("Issues");
            Assert.Equal(new[] { "note.txt" }, runner.Ok(Step("get_attachments", "TITLE=\"Issues\" ID=\"1\" RESULTDATASET=\"att\"")).Column("att", "Name"));
            runner.Fails(Step("get_attachments", "TITLE=\"Issues\" ID=\"9\" RESULTDATASET=\"att\""), SharePointError.ItemNotExist);
        }

        [Fact]
        public void DownloadAttachmentFetchesItAndRefusesAnExistingFileUnlessOverwriteIsOn()
        {
            var runner = Attached("Claims");
            using (var temp = new TempFolder())
            {
                // DESTINATION is a file already holding old, so the first run is refused and the
                // overwrite run replaces it with the attachment's text.
                string step = Step("download_attachment", $"TITLE=\"Claims\" ID=\"1\" ATTACHMENT=\"note.txt\" DESTINATION=\"{temp.Write("got.txt", "old")}\"");
                runner.Fails(step, SharePointError.FileAlreadyExist);
                runner.Ok(step.Replace("\">", "\" OVERWRITE=\"yes\">"));
                Assert.Equal("attached", System.IO.File.ReadAllText(temp.Root + "/got.txt"));
                runner.Fails(Step("download_attachment", $"TITLE=\"Claims\" ID=\"9\" ATTACHMENT=\"note.txt\" DESTINATION=\"{temp.Root}/x.txt\""), SharePointError.ItemNotExist);
            }
        }

        [Fact]
        public void DeleteAttachmentRemovesIt()
        {
            var runner = Attached("Cases");
            runner.Ok(Step("delete_attachment", "TITLE=\"Cases\" ID=\"1\" ATTACHMENT=\"note.txt\""));
            // The item remains with no attachments; deleting the same one again is expected to
            // fail with ItemNotExist rather than FileNotExist.
            Assert.Empty(runner.Ok(Step("get_attachments", "TITLE=\"Cases\" ID=\"1\" RESULTDATASET=\"att\"")).Datasets["att"].Rows);
            runner.Fails(Step("delete_attachment", "TITLE=\"Cases\" ID=\"1\" ATTACHMENT=\"note.txt\""), SharePointError.ItemNotExist);
        }
    }
}
