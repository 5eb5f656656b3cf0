/*
 * Declares file, folder, metadata, check-in and attachment operations. Most calls name a file or
 * folder by a server-relative URL, while listing calls take a library or list title and return a
 * DataSet or construct lists. Attachments are addressed by list name and an item ID passed as a
 * string, not a number.
 */
using AutoMate.Plugins.SharePoint.Constructs;
using AutoMate.Plugins.SharePoint.Datasets;
using AutoMate.Plugins.Types;
using AutoMate.Utilities.v11.Filter;
using System.Collections.Generic;

namespace AutoMate.Plugins.SharePoint.Core
{
    public interface ISharePointFile
    {
        DataSet GetFiles(string title, string query, bool preserveColumnNames);

        List<ItemConstruct> GetAllItems(string title, string subFolderPath);

        List<FileConstruct> GetRemoteFileList(string inputFilesPath, string subFolderPath, FilterConstruct filterConstruct);

        /// <summary>
        /// Takes the remote URL first and the local file name second; UploadFile takes the same two
        /// values in the opposite order.
        /// </summary>
        void DownloadFile(string serverRelativeUrl, string fileName);

        void UploadFile(string fileName, string serverRelativeUrl, bool overwrite);

        /// <summary>
        /// Takes tags as a string-to-string dictionary, the same type GetMetatags returns, and
        /// hands back a unique ID through the out parameter.
        /// </summary>
        void SetMetatags(string serverRelativeUrl, string library, Dictionary<string, string> metaTags, out string uniqueId);

        Dictionary<string, string> GetMetatags(string library, IList<MetatagConstruct> userMetatags);

        bool FileExist(string serverRelativeUrl);

        bool FolderExist(string serverRelativeUrl);

        void CreateNestedFolder(string library, string folder);

        string GetLibraryRelativeUrl(string library);

        void DeleteFile(string serverRelativeUrl);

        /// <summary>
        /// Takes a local file as well as the remote URL, and receives the check-in type as a free
        /// string rather than an enum.
        /// </summary>
        void CheckIn(string localFile, string serverRelativeUrl, string comment, string checkInType);

        void CheckOut(string serverRelativeUrl);

        void UndoCheckOut(string serverRelativeUrl);

        void Copy(string serverRelativeUrl, string newUrl, bool overwrite);

        /// <summary>
        /// Unlike Copy, this method has no overwrite flag; its options arrive as a string in
        /// moveOpertations.
        /// </summary>
        void Move(string serverRelativeUrl, string newUrl, string moveOpertations);

        DataSet GetFolders(string title, bool preserveColumnNames);

        void CreateFolder(string title, string folderUrl, string folderName);

        void DeleteFolder(string serverRelativeUrl);

        void RenameFolder(string title, string folderName, string newName, string parentFolderUrl);

        List<AttachmentDataset> GetAttachments(string listName, string itemId);

        void AddAttachment(string fileName, string listName, string itemId, bool overwrite);

        void DeleteAttachment(string fileName, string listName, string itemId);

        void DownloadAttachment(string fileName, string remotefileName, string listName, string itemId);
    }
}
