/*
 * Defines the upload step and two helpers that the download step also uses. Single mode checks the
 * remote URL through the session and uploads one local file. Multiple mode splits the local path
 * into a folder and a wildcard mask, then keeps the local files that pass the name, date and
 * attribute filters. It uploads each one under the library folder, creating missing folders,
 * applying library metadata tags and clearing the archive flag when asked. LibraryUrl resolves a
 * library title and Passes does the name matching.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Plugins.SharePoint.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointUploadFiles),
        TitleResource = nameof(R.ActivityTitleSharePointUploadFiles),
        CategoryResource = nameof(R.CategoryDocument),
        KeywordsResource = nameof(R.KeywordsSharePointUploadFiles),
        HelpId = 1005061)]
    [Activity(
        Id = "upload_file",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(UploadFilesBinder)
    )]
    public class UploadFilesActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            UploadFilesBinder settings = (UploadFilesBinder)args.Binder;

            // The summary format depends on the mode: multiple shows the local and remote file
            // specs, single shows the source and the URL.
            if (settings.UploadType == UploadType.Multiple)
            {
                args.Builder.AppendFormat(R.ActivitySDSharePointUploadFiles,
                    settings.LocalFiles, settings.RemoteFiles);
            }
            else
            {
                args.Builder.AppendFormat(R.ActivitySDSharePointUploadFile,
                    settings.Source, settings.URL);
            }

            Utilities.GetSharePointSessionString(settings, args.Builder);
        }

        /// <summary>
        /// Single: SOURCE to the file URL. Multiple: each local file the SOURCE mask and the filters
        /// take, to the DEST library (its title, then any folders), where an existing file is
        /// left alone unless overwrite is on.
        /// </summary>
        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (UploadFilesBinder)binder;
            if (settings.UploadType == UploadType.Single)
            {
                string source = settings.RSource, url = settings.RURL;
                Utilities.Invoke(settings, context, sharePoint =>
                {
                    // The existence check runs inside the session call, before the upload, so an
                    // existing remote file stops the step with FileAlreadyExist when overwrite is
                    // off.
                    if (!settings.IsOverwrite && sharePoint.FileExist(url))
                        throw new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist);
                    sharePoint.UploadFile(source, url, settings.IsOverwrite);
                }, SharePointError.FileNotExist);
                return;
            }
            // For C:\in\*.txt, the folder is C:\in and the mask is *.txt. A path ending in a file
            // name makes that name the mask, so only that name matches. A path ending in a
            // separator gives an empty mask, which matches only an empty name.
            string local = settings.RLocalFiles, folder = Path.GetDirectoryName(local), mask = Path.GetFileName(local);
            // Unlike download, every segment after the library title is a folder. For example,
            // Docs/A/B means library Docs, folders A/B.
            string[] remote = settings.RRemoteFiles.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var uploaded = new List<FileConstruct>();
            Utilities.Invoke(settings, context, sharePoint =>
            {
                string root = LibraryUrl(sharePoint, remote[0]);
                // Tags are fetched once per run and only when the metatag list has entries. A null
                // value means SetMetatags is skipped below.
                var tags = settings.MetatagList.Count > 0 ? sharePoint.GetMetatags(remote[0], settings.MetatagList) : null;
                // Every file is listed and the mask is applied by Passes, with case following
                // MatchCase. Newer requires a write time strictly later than the limit, while
                // Older also accepts a time equal to it.
                var files = Directory.GetFiles(folder, "*", settings.IncludeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                    .Where(file => Passes(Path.GetFileName(file), mask, settings.ExcludeMask, settings.ExcludeRegularExpression, settings.MatchCase)
                        && (!settings.HasIfNewerThan || File.GetLastWriteTime(file) > settings.IfNewerThan.Value)
                        && (!settings.HasIfOlderThan || File.GetLastWriteTime(file) <= settings.IfOlderThan.Value)
                        && settings.AttributesBinder.Matches(File.GetAttributes(file)));
                foreach (string file in files)
                {
                    // With structure kept, the directory part beyond folder becomes sub folders.
                    // For example, C:\in\a\b\f.txt with folder C:\in gives a and b.
                    var subFolders = settings.PreserveFolderStructure ? Path.GetDirectoryName(file).Substring(folder.Length).Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                    // Joins root, the remote folders and the sub folders with '/'. For example,
                    // root /s/Docs, remote Docs/A and sub folder a give /s/Docs/A/a.
                    string target = string.Join("/", new[] { root }.Concat(remote.Skip(1)).Concat(subFolders));
                    string url = target + "/" + Path.GetFileName(file);
                    // A folder is created only when the target is deeper than the library root and
                    // does not exist yet.
                    if (target != root && !sharePoint.FolderExist(target))
                        sharePoint.CreateNestedFolder(remote[0], target);
                    // When overwrite is off, an existing remote file is skipped without counting
                    // as an upload.
                    if (!settings.OverwriteIfExist && sharePoint.FileExist(url))
                        continue;
                    sharePoint.UploadFile(file, url, settings.OverwriteIfExist);
                    if (tags != null)
                        sharePoint.SetMetatags(url, remote[0], tags, out _);
                    if (settings.ResetArchiveFlag)
                        File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.Archive);
                    var info = new FileInfo(file);
                    // Here FullName is the local path and OutputFileName is the server URL, which
                    // is the reverse of the download step, where FullName is remote.
                    uploaded.Add(new FileConstruct { FullName = file, OutputFileName = url, Result = true, ModifiedDate = info.LastWriteTime, Size = info.Length });
                }
            });
            // Having no uploads is an error, including when every file was filtered out or already
            // existed.
            if (uploaded.Count == 0)
                throw new ActivityException(SharePointError.NoFilesWereUploaded, R.ErrorNoFilesWereUploaded);
            if (!string.IsNullOrEmpty(settings.ResultDataset))
                Utilities.SetDataset(context, settings.ResultDataset, uploaded);
        }

        /// <summary>
        /// The server-relative URL of the library with this title; an unknown title is WrongTitle.
        /// </summary>
        internal static string LibraryUrl(ISharePoint sharePoint, string library)
        {
            // A null or empty URL from the session means no library with that title, which is
            // reported as WrongTitle.
            string url = sharePoint.GetLibraryRelativeUrl(library);
            if (string.IsNullOrEmpty(url))
                throw new ActivityException(SharePointError.WrongTitle, R.ErrorWrongTitle);
            return url;
        }

        /// <summary>
        /// Whether a file name matches the wildcard mask (none: any name) and not the exclude mask,
        /// which is a regular expression when regularExpression is set.
        /// </summary>
        internal static bool Passes(string name, string mask, string exclude, bool regularExpression, bool matchCase)
        {
            // Case is ignored unless matchCase is set. This applies to both the wildcard mask and
            // the exclude.
            var options = matchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
            // For a wildcard, the pattern is escaped, the escaped * and ? are turned back into .*
            // and ., and the result is anchored. So "*.TXT" becomes ^.*\.TXT$, which matches a.txt
            // when case is ignored. A pattern that is not a wildcard is used as an unanchored
            // regular expression.
            bool Matches(string pattern, bool wildcard) =>
                Regex.IsMatch(name, wildcard ? "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$" : pattern, options);
            // A null mask lets every name through. A null or empty exclude excludes nothing. The
            // exclude is treated as a wildcard unless regularExpression is set.
            return (mask == null || Matches(mask, true)) && (string.IsNullOrEmpty(exclude) || !Matches(exclude, !regularExpression));
        }
    }
}
