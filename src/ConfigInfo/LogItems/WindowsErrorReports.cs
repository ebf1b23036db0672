/*
 * Gathers queued Windows Error Reporting files as an optional log item that is off by default. It
 * is offered only when the report queue folder exists and holds at least one entry, and it copies
 * everything under that folder recursively into the "WER" destination.
 */
using System;
using System.IO;

namespace ConfigInfo.LogItems
{
    internal class WindowsErrorReports : LogItem
    {
        private string _LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Windows\WER\ReportQueue");
        private const string _DestPath = @"WER";

        public WindowsErrorReports()
        {
            _Name = @"Windows Error Reports";
            _Description = @"All files, folders, and sub-folders under " + _LogPath;
            _SelectedByDefault = false;
            _SortOrder = SortOrders.WindowsErrorReports;
        }

        public override bool IsAvailable()
        {
            return (Directory.Exists(_LogPath) && (Directory.GetFileSystemEntries(_LogPath).Length > 0));
        }

        public override void DoWork(Logger logger)
        {
            // A false return from CopyFiles only shows an error message; the item does not stop or
            // retry.
            if (false == logger.CopyFiles(_LogPath, @"*", _DestPath, true /* isRecursive */))
            {
                logger.DisplayErrorMessage(@"Unable to copy one or more files from " + _LogPath);
            }
        }
    }
}
