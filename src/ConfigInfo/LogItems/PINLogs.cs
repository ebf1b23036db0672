/*
 * Collects a logs folder and two single log files from a fixed system folder into one destination.
 * IsAvailable needs only one of the three to exist. DoWork copies all three but shows an error
 * only when the folder copy returns false.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Management;
using Microsoft.Win32;

namespace ConfigInfo.LogItems
{
    class PINLogs : LogItem
    {
        public const string DestPath = "PINLogs";
        private const string LogPath = @"C:\System.sav\logs";

        private const string PINARCDFullPath = @"C:\System.sav\arcd.log";
        private const string PINCVACompgFullPath = @"C:\System.sav\cvacompg.log";

        public PINLogs() : base()
        {
            _Name = "PIN Logs";
            _Description = "All files, folders, and sub-folders under " + LogPath + ", " + PINARCDFullPath + ", and " + PINCVACompgFullPath;
            _SortOrder = SortOrders.PINLogs;
        }

        public override bool IsAvailable()
        {
            // Either file alone is enough, so DoWork may run while the logs folder is absent. The
            // folder copy's false result then brings up the error message.
            if (Directory.Exists(LogPath) || File.Exists(PINARCDFullPath) || File.Exists(PINCVACompgFullPath))
                return true;

            return false;
        }

        public override void DoWork(Logger logger)
        {
            if (!logger.CopyFiles(LogPath, "*", DestPath, true))
            {
                logger.DisplayErrorMessage("Unable to copy one or more files from C:\\System.sav\\logs");
            }

            // Each single file is copied by splitting its path into a folder and a name, with the
            // name used as the search pattern. These two results are not checked, so a missing
            // file shows no message.
            logger.CopyFiles(Path.GetDirectoryName(PINARCDFullPath), Path.GetFileName(PINARCDFullPath), DestPath, false);
            logger.CopyFiles(Path.GetDirectoryName(PINCVACompgFullPath), Path.GetFileName(PINCVACompgFullPath), DestPath, false);        
        }
    }
}
