/*
 * Defines the download step, which has two modes. Single mode copies one remote file URL to a
 * local path, checking the overwrite rule locally first. Multiple mode splits the remote path into
 * library title, folders and name mask, and builds a FilterConstruct for the server-side listing.
 * It then downloads each listed file that passes the local exclude check and the overwrite rule
 * into the local folder, collecting the results for a dataset. It reuses
 * UploadFilesActivity.LibraryUrl and Passes, so changes there also change this step.
 */
using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Binders.SharePoint;
using AutoMate.Resources.Plugins.SharePoint;
using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Utilities.v11.Filter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AutoMate.Plugins.SharePoint.Activities.SharePoint
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = nameof(R.ActivityLabelSharePointDownloadFiles),
        TitleResource = nameof(R.ActivityTitleSharePointDownloadFiles),
        CategoryResource = nameof(R.CategoryDocument),
        KeywordsResource = nameof(R.KeywordsSharePointDownloadFiles),
        HelpId = 1005053)]
    [Activity(
        Id = "download_file",
        BelongsTo = typeof(SharePointAction),
        BinderType = typeof(DownloadFilesBinder)
    )]
    public class DownloadFilesActivity : ActivityInfo
    {
        /// <summary>
        /// Overridden to create a nice step description
        /// </summary>
        /// <param name="args">Information for the describe step method</param>
        public override void DescribeStep(DescribeStepArgs args)
        {
            DownloadFilesBinder settings = (DownloadFilesBinder)args.Binder;

            // The summary format depends on the mode: multiple shows the remote and local file
            // specs, single shows the URL and the destination.
            if (settings.DownloadType == DownloadType.Multiple)
            {
                args.Builder.AppendFormat(R.ActivitySDSharePointDownloadFiles,
                    settings.RemoteFiles, settings.LocalFiles);
            }
            else
            {
                args.Builder.AppendFormat(R.ActivitySDSharePointDownloadFile,
                    settings.URL, settings.Destination);
            }

            Utilities.GetSharePointSessionString(settings, args.Builder);
        }

        /// <summary>
        /// Single: the file URL to DESTINATION. Multiple: each file of the SOURCE library (its
        /// title, then any folders, then the mask) that the filters take, into the DEST folder,
        /// where an existing file is left alone unless overwrite is on.
        /// </summary>
        public override void Run(GenericBinder binder, IContext context)
        {
            var settings = (DownloadFilesBinder)binder;
            if (settings.DownloadType == DownloadType.Single)
            {
                string url = settings.RURL, destination = settings.RDestination;
                // Single mode uses IsOverwrite, while multiple mode below uses OverwriteIfExist.
                // This check runs before Invoke, so an existing destination fails with
                // FileAlreadyExist before any session call is made.
                if (!settings.IsOverwrite && File.Exists(destination))
                    throw new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist);
                Utilities.Invoke(settings, context, sharePoint => sharePoint.DownloadFile(url, destination), SharePointError.FileNotExist);
                return;
            }
            string[] remote = settings.RRemoteFiles.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string local = settings.RLocalFiles;
            // With only a library title (one segment) the mask falls back to "*". A
            // regular-expression exclude is kept out of the server filter and applied per file
            // below. The date values are read only when their flag is on; otherwise the default
            // DateTime is used.
            var filter = new FilterConstruct
            {
                Source = remote.Length > 1 ? remote[remote.Length - 1] : "*",
                ExcludeMask = settings.ExcludeRegularExpression ? null : settings.ExcludeMask,
                SubFolder = settings.IncludeSubFolders,
                IsNewer = settings.HasIfNewerThan,
                NewerDateTime = settings.HasIfNewerThan ? settings.IfNewerThan.Value : default,
                IsOlder = settings.HasIfOlderThan,
                OlderDateTime = settings.HasIfOlderThan ? settings.IfOlderThan.Value : default
            };
            // The list is created outside Invoke so it is still available for the count check and
            // the dataset after the session call returns.
            var downloaded = new List<FileConstruct>();
            Utilities.Invoke(settings, context, sharePoint =>
            {
                // Resolves the library title to its server-relative URL. An unknown title throws
                // WrongTitle.
                string root = UploadFilesActivity.LibraryUrl(sharePoint, remote[0]);
                string folder = string.Join("/", new[] { root }.Concat(remote.Skip(1).Take(remote.Length - 2)));
                foreach (var file in sharePoint.GetRemoteFileList(remote[0], folder == root ? null : folder, filter))
                {
                    // The name is the text after the last '/'. A FullName with no slash gives the
                    // whole string, because LastIndexOf returns -1.
                    string name = file.FullName.Substring(file.FullName.LastIndexOf('/') + 1);
                    // Passes is called with no wildcard mask, the exclude treated as a regular
                    // expression, and case ignored.
                    if (settings.ExcludeRegularExpression && !UploadFilesActivity.Passes(name, null, settings.ExcludeMask, true, false))
                        continue;
                    // With structure kept, FullName /s/Docs/A/B/C/f.txt under folder /s/Docs/A/B
                    // becomes C\f.txt under local. Without it, only f.txt is used, so same-named
                    // files from different sub folders map to one local path and the overwrite
                    // rule below decides between them.
                    string target = Path.Combine(local, settings.PreserveFolderStructure ? file.FullName.Substring(folder.Length + 1).Replace('/', Path.DirectorySeparatorChar) : name);
                    if (!settings.OverwriteIfExist && File.Exists(target))
                        continue;
                    // Creates any missing local folders for the target. A folder that already
                    // exists is left as it is.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    sharePoint.DownloadFile(file.FullName, target);
                    // Only files that were actually downloaded are marked and added. Skipped files
                    // never reach the result list.
                    file.OutputFileName = target;
                    file.Result = true;
                    downloaded.Add(file);
                }
            }, SharePointError.FolderNotExist);
            // No download at all is an error. This includes the case where every listed file was
            // skipped because it already existed.
            if (downloaded.Count == 0)
                throw new ActivityException(SharePointError.NoFilesWereDownloaded, R.ErrorNoFilesWereDownloaded);
            // The result dataset is optional and is set only when it has a name.
            if (!string.IsNullOrEmpty(settings.ResultDataset))
                Utilities.SetDataset(context, settings.ResultDataset, downloaded);
        }
    }
}
