using System;

namespace AutoMate.Plugins.SharePoint.Constructs
{
    /// <summary>
    /// Per-file result; ModifiedDate and Size keep their default values unless set, and Result
    /// starts false.
    /// </summary>
    public class FileConstruct
    {
        /// <summary>
        /// Gets or sets the full name of the file.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets the state of action execution.
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// Gets or sets the file name that out file will be saved with.
        /// </summary>
        public string OutputFileName { get; set; }

        /// <summary>
        /// Gets or sets the last date that the file was modified.
        /// </summary>
        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// Gets or sets the full size of the file.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets the action's failed result.
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Only the string fields are preset to empty; Result stays false, Size 0 and ModifiedDate
        /// DateTime.MinValue.
        /// </summary>
        public FileConstruct()
        {
            FullName = string.Empty;
            OutputFileName = string.Empty;
            Error = string.Empty;
        }
    }
}
