using AutoMate.Plugins.SharePoint.Actions;
using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Resources.Plugins.SharePoint;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AutoMate.Utilities.v11.Filter;
using nsoftware.InSP;
using AutoMate.Utilities.v11;

namespace AutoMate.Plugins.SharePoint.Client
{
    /// <summary>
    /// The file members the file steps rest on, made of the same component calls as the rest of
    /// the client
    /// </summary>
    public partial class WebServiceClient
    {
        #region File Operations

        /// <summary>
        /// Checks that a file exists: the folder it is in is listed and the file looked for by its
        /// URL. Any failure counts as no file.
        /// </summary>
        /// <param name="serverRelativeUrl">Server relative path of the file</param>
        /// <returns>Returns true when the file exists</returns>
        public bool FileExist(string serverRelativeUrl)
        {
            bool exists = false;
            try
            {
                using (Spdocuments spdata = new Spdocuments(License))
                {
                    Connect(spdata);
                    spdata.Config("Subfolder=" + serverRelativeUrl.Substring(0, serverRelativeUrl.LastIndexOf(Path.AltDirectorySeparatorChar)));
                    spdata.OnDocument += (sender, e) =>
                    {
                        if (!e.IsFolder && e.FileReference.Trim(Path.AltDirectorySeparatorChar).Equals(
                            serverRelativeUrl.Trim(Path.AltDirectorySeparatorChar), StringUtilities.OrdinalIgnoreCase))
                            exists = true;
                    };
                    spdata.List();
                }
            }
            catch { }

            return exists;
        }

        /// <summary>
        /// Checks that a folder exists: listing a folder that is not there fails, and any failure
        /// counts as no folder.
        /// </summary>
        /// <param name="serverRelativeUrl">Server relative path of the folder</param>
        /// <returns>Returns true when the folder exists</returns>
        public bool FolderExist(string serverRelativeUrl)
        {
            try
            {
                using (Spdocuments spdata = new Spdocuments(License))
                {
                    Connect(spdata);
                    spdata.Config("Subfolder=" + serverRelativeUrl);
                    spdata.List();
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Gets the server relative URL of a library's root folder from the list's schema, or an
        /// empty string when the library cannot be described
        /// </summary>
        /// <param name="library">The library title</param>
        /// <returns>Returns the server relative URL</returns>
        public string GetLibraryRelativeUrl(string library)
        {
            try
            {
                using (Spsite spSite = new Spsite(License))
                {
                    Connect(spSite);
                    spSite.DescribeList(library);
                    XNamespace sp = "http://schemas.microsoft.com/sharepoint/soap/";
                    XElement listNode = XDocument.Parse(spSite.Config("SOAPResponse")).Descendants(sp + "List").FirstOrDefault();
                    if (listNode != null && listNode.Attribute("RootFolder") != null)
                        return listNode.Attribute("RootFolder").Value;
                }
            }
            catch { }

            return string.Empty;
        }

        /// <summary>
        /// Creates each level of a folder path in a library that is not there yet
        /// </summary>
        /// <param name="library">The library title</param>
        /// <param name="folder">Folder path relative to the library, or under its server relative URL</param>
        public void CreateNestedFolder(string library, string folder)
        {
            string libraryUrl = this.GetLibraryRelativeUrl(library);
            if (!String.IsNullOrEmpty(libraryUrl))
                folder = folder.Replace(libraryUrl, string.Empty);

            string parentFolder = library;
            foreach (string folderName in folder.Split(new char[] { Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                libraryUrl += Path.AltDirectorySeparatorChar + folderName;
                if (!this.FolderExist(libraryUrl))
                {
                    using (Spdocuments spdata = new Spdocuments(License))
                    {
                        Connect(spdata);
                        spdata.DocumentLibrary = parentFolder;
                        spdata.AddFolder(folderName);
                    }
                }
                parentFolder += Path.AltDirectorySeparatorChar + folderName;
            }
        }

        /// <summary>
        /// Copies a file. There is no copy call: the file is fetched into a temporary file and added
        /// at the new URL.
        /// </summary>
        /// <param name="serverRelativeUrl">Source file name</param>
        /// <param name="newUrl">Destination file name</param>
        /// <param name="overwrite">Set true to overwrite an existing destination file</param>
        public void Copy(string serverRelativeUrl, string newUrl, bool overwrite)
        {
            if (!overwrite && this.FileExist(newUrl))
                throw new ActivityException(SharePointError.FileAlreadyExist, R.ErrorFileAlreadyExist);

            string localFile = Path.GetTempFileName();
            try
            {
                this.DownloadFile(serverRelativeUrl, localFile);
                this.UploadFile(localFile, newUrl, overwrite);
            }
            finally
            {
                System.IO.File.Delete(localFile);
            }
        }

        /// <summary>
        /// Gets the library's files whose names match the mask and not the exclude mask, within the
        /// filter's dates: those below subFolderPath (the library's root folder when empty), at every
        /// level only when the filter takes sub folders. The listing gives no file sizes.
        /// </summary>
        /// <param name="inputFilesPath">The library title</param>
        /// <param name="subFolderPath">Server relative URL of the folder to list</param>
        /// <param name="filterConstruct">The filter</param>
        /// <returns>Returns the files</returns>
        public List<FileConstruct> GetRemoteFileList(string inputFilesPath, string subFolderPath, FilterConstruct filterConstruct)
        {
            List<FileConstruct> files = new List<FileConstruct>();
            string folderUrl = String.IsNullOrEmpty(subFolderPath) ? this.GetLibraryRelativeUrl(inputFilesPath) : subFolderPath;

            using (Spdocuments spdata = new Spdocuments(License))
            {
                Connect(spdata);
                spdata.DocumentLibrary = inputFilesPath;
                if (!String.IsNullOrEmpty(subFolderPath))
                    spdata.Config("Subfolder=" + subFolderPath);

                spdata.OnDocument += (sender, e) =>
                {
                    DateTime modified = Convert.ToDateTime(e.Modified);
                    string parentUrl = e.FileReference.Substring(0, e.FileReference.LastIndexOf(Path.AltDirectorySeparatorChar));
                    if (!e.IsFolder &&
                        (filterConstruct.SubFolder || parentUrl.Equals(folderUrl.TrimEnd(Path.AltDirectorySeparatorChar), StringUtilities.OrdinalIgnoreCase)) &&
                        IsMaskMatch(e.FileName, filterConstruct.Source) && !IsMaskMatch(e.FileName, filterConstruct.ExcludeMask) &&
                        (!filterConstruct.IsOlder || modified <= filterConstruct.OlderDateTime) &&
                        (!filterConstruct.IsNewer || modified > filterConstruct.NewerDateTime))
                    {
                        FileConstruct file = new FileConstruct();
                        file.FullName = e.FileReference;
                        file.ModifiedDate = modified;
                        files.Add(file);
                    }
                };
                spdata.List();
            }

            return files;
        }

        /// <summary>
        /// Matches a name against a mask of * and ? ignoring case; an empty mask matches nothing
        /// </summary>
        private static bool IsMaskMatch(string name, string mask)
        {
            return !String.IsNullOrWhiteSpace(mask) && ObjectModelClient.GetRegexFromExpression(mask).IsMatch(name);
        }

        #endregion
    }
}
