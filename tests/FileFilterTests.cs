/*
 * Checks the filtering options of the multiple-file upload_file and download_file steps. Up and
 * Down each run one step and return the sorted relative paths found on the far side, so each check
 * compares two arrays. Every test uses its own folders under Documents, since the fixture's farm
 * keeps what earlier tests uploaded there. The download tests first build the remote tree with Up.
 */
using System;
using System.IO;
using AutoMate.Plugins.SharePoint.Actions;
using Xunit;
using static Tests.Steps;

namespace Tests
{
    /// <summary>The options of the multiple upload and download modes.</summary>
    public class FileFilterTests : IClassFixture<SharePointFixture>
    {
        private readonly SharePointFixture sp;

        public FileFilterTests(SharePointFixture fixture) => sp = fixture;

        /// <summary>Uploads with the options into a new folder of Documents and gives what it holds then.</summary>
        private string[] Up(TempFolder temp, string folder, string mask, string options = "")
        {
            // Documents is the library title behind FileTests.Docs, which is why the result is
            // read from Docs plus the folder.
            sp.Open().Ok(Step("upload_file", $"SOURCE=\"{temp.Root}/{mask}\" DEST=\"Documents/{folder}\" {options}"));
            return FileTests.Remote(sp, FileTests.Docs + "/" + folder);
        }

        /// <summary>Downloads with the options into a new local folder and gives what it holds then.</summary>
        private string[] Down(string options)
        {
            // An empty TempFolder has no root until the step writes into it, and Files then gives
            // an empty array. The listing is taken before Dispose deletes the folder.
            using (var temp = new TempFolder())
            {
                sp.Open().Ok(Step("download_file", $"DEST=\"{temp.Root}\" {options}"));
                return temp.Files();
            }
        }

        [Fact]
        public void UploadTakesSubFoldersOnlyWhenAskedAndFlattensThemWithoutTheStructure()
        {
            using (var temp = new TempFolder("a.txt", "sub/b.txt", "sub/deep/c.txt"))
            {
                Assert.Equal(new[] { "a.txt" }, Up(temp, "top", "*"));
                // SUBFOLDERS alone takes all three levels but lands the files side by side; adding
                // KEEPFOLDERSTRUCT rebuilds sub and sub/deep.
                Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, Up(temp, "flat", "*", "SUBFOLDERS=\"yes\""));
                Assert.Equal(new[] { "a.txt", "sub/b.txt", "sub/deep/c.txt" }, Up(temp, "kept", "*", "SUBFOLDERS=\"yes\" KEEPFOLDERSTRUCT=\"yes\""));
            }
        }

        [Fact]
        public void UploadMatchesCaseOnlyWhenAskedAndExcludesByWildcardOrRegularExpression()
        {
            using (var temp = new TempFolder("A.TXT", "b.txt", "b1.txt", "c.log"))
            {
                // Matching ignores case unless MATCHCASE is on: here *.txt leaves out A.TXT, which
                // the next line's default run takes.
                Assert.Equal(new[] { "b.txt", "b1.txt" }, Up(temp, "case", "*.txt", "MATCHCASE=\"yes\""));
                // The ? wildcard is exactly one character, so b?.* drops b1.txt but not b.txt,
                // whose dot follows b directly.
                Assert.Equal(new[] { "A.TXT", "b.txt" }, Up(temp, "wild", "*.txt", "EXCLUDE=\"b?.*\""));
                // With RE on, EXCLUDE is a regular expression, and ^b\d removes only b1.txt.
                Assert.Equal(new[] { "A.TXT", "b.txt", "c.log" }, Up(temp, "re", "*", "EXCLUDE=\"^b\\d\" RE=\"yes\""));
            }
        }

        [Fact]
        public void UploadTakesOnlyTheFilesTheDatesAndAttributesPass()
        {
            using (var temp = new TempFolder("old.txt", "new.txt", "locked.txt"))
            {
                // The other files carry the time TempFolder just wrote them, so only old.txt falls
                // before the cutoff; -R leaves out the read-only file.
                File.SetLastWriteTime(Path.Combine(temp.Root, "old.txt"), new DateTime(2001, 1, 1));
                File.SetAttributes(Path.Combine(temp.Root, "locked.txt"), FileAttributes.ReadOnly);
                Assert.Equal(new[] { "locked.txt", "new.txt" }, Up(temp, "newer", "*", "ISNEWERTHAN=\"2010-01-01\""));
                Assert.Equal(new[] { "old.txt" }, Up(temp, "older", "*", "ISOLDERTHAN=\"2010-01-01\""));
                Assert.Equal(new[] { "new.txt", "old.txt" }, Up(temp, "writable", "*", "ATTRFILTER=\"-R\""));
            }
        }

        [Fact]
        public void UploadLeavesExistingFilesUnlessOverwriteIsOnAndNoneUploadedIsAnError()
        {
            var runner = sp.Open();
            using (var temp = new TempFolder("a.txt"))
            {
                string step = Step("upload_file", $"SOURCE=\"{temp.Root}/*\" DEST=\"Documents/again\" RESULTDATASET=\"up\"");
                runner.Ok(step);
                // The rerun skips the existing a.txt, and a run that uploads nothing fails rather
                // than passing.
                runner.Fails(step, SharePointError.NoFilesWereUploaded);
                // Replace inserts OVERWRITE by rewriting each quote followed by > in the step
                // text; with it a.txt is replaced, giving one row.
                Assert.Single(runner.Ok(step.Replace("\">", "\" OVERWRITE=\"yes\">")).Datasets["up"].Rows);
                runner.Fails(step.Replace("*", "*.none"), SharePointError.NoFilesWereUploaded);
                runner.Fails(step.Replace("Documents", "Nowhere"), SharePointError.WrongTitle);
            }
        }

        [Fact]
        public void DownloadTakesSubFoldersOnlyWhenAskedAndFlattensThemWithoutTheStructure()
        {
            using (var temp = new TempFolder("a.txt", "sub/b.txt", "sub/deep/c.txt"))
                Up(temp, "from", "*", "SUBFOLDERS=\"yes\" KEEPFOLDERSTRUCT=\"yes\"");
            Assert.Equal(new[] { "a.txt" }, Down("SOURCE=\"Documents/from/*\""));
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, Down("SOURCE=\"Documents/from/*\" SUBFOLDERS=\"yes\""));
            // Kept paths are relative to the source folder, so starting at sub gives deep/c.txt,
            // not sub/deep/c.txt.
            Assert.Equal(new[] { "b.txt", "deep/c.txt" }, Down("SOURCE=\"Documents/from/sub/*\" SUBFOLDERS=\"yes\" KEEPFOLDERSTRUCT=\"yes\""));
        }

        [Fact]
        public void DownloadExcludesByWildcardOrRegularExpressionAndFiltersByDate()
        {
            using (var temp = new TempFolder("a.txt", "b.txt", "b1.txt", "c.log"))
                Up(temp, "pick", "*");
            // The upper-case mask still takes the lower-case names, since download matching also
            // ignores case by default.
            Assert.Equal(new[] { "a.txt", "b.txt", "b1.txt" }, Down("SOURCE=\"Documents/pick/*.TXT\""));
            Assert.Equal(new[] { "a.txt", "c.log" }, Down("SOURCE=\"Documents/pick/*\" EXCLUDE=\"b*\""));
            Assert.Equal(new[] { "a.txt", "b.txt", "c.log" }, Down("SOURCE=\"Documents/pick/*\" EXCLUDE=\"^b\\d\" RE=\"yes\""));
            // All four files were uploaded moments ago, so a window spanning the present keeps
            // every one.
            Assert.Equal(4, Down("SOURCE=\"Documents/pick/*\" ISNEWERTHAN=\"2010-01-01\" ISOLDERTHAN=\"2100-01-01\"").Length);
            sp.Open().Fails(Step("download_file", $"SOURCE=\"Documents/pick/*\" DEST=\"{Path.GetTempPath()}\" ISOLDERTHAN=\"2010-01-01\""), SharePointError.NoFilesWereDownloaded);
        }

        [Fact]
        public void DownloadLeavesExistingFilesUnlessOverwriteIsOnAndAMissingPlaceIsAnError()
        {
            using (var remote = new TempFolder("a.txt"))
                Up(remote, "keep", "*");
            var runner = sp.Open();
            using (var temp = new TempFolder())
            {
                string step = Step("download_file", $"SOURCE=\"Documents/keep/*\" DEST=\"{temp.Root}\"");
                temp.Write("a.txt", "local");
                runner.Fails(step, SharePointError.NoFilesWereDownloaded);
                runner.Ok(step.Replace("\">", "\" OVERWRITE=\"yes\">"));
                // The remote a.txt holds its own name, as TempFolder writes every made file, so
                // this shows the local text was replaced.
                Assert.Equal("a.txt", File.ReadAllText(Path.Combine(temp.Root, "a.txt")));
                // A missing folder in a known library is FolderNotExist.
                runner.Fails(step.Replace("keep", "none"), SharePointError.FolderNotExist);
                runner.Fails(step.Replace("Documents", "Nowhere"), SharePointError.WrongTitle);
            }
        }
    }
}
