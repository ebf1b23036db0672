/*
 * Gathers the contents of two log folders, per-user and all-users, for the log collector.
 * IsAvailable reports true when either folder holds a top-level file, and DoWork copies each
 * existing folder through the logger into its own destination.
 */
using System;
using System.IO;

namespace ConfigInfo.LogItems
{
    /// <summary>
    /// Contains all ProtectTools-specific log information.
    /// </summary>
    class ProtectTools : LogItem
    {
        /// <summary>
        /// Computed once per process; the constructor's description, IsAvailable and DoWork all
        /// read it.
        /// </summary>
        private static string srcAppData =
                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                            "HPQLOG");
        private static string srcCommonAppData =
                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                            "HPQLOG");
        private static string searchPattern = "*";

        public ProtectTools()
        {
            _Name = "ProtectTools Logs";
            _Description = "Contents (including sub-folders) of " +
                            srcAppData +
                            ", and " +
                            srcCommonAppData;
            _SortOrder = SortOrders.ProtectTools;
        }

        /// <summary>
        /// GetFiles lists top-level files only, so a folder with just sub-folders counts as empty;
        /// a missing folder leaves its array null, which the test below treats like an empty one.
        /// </summary>
        public override bool IsAvailable()
        {
            string[] appData = null;
            string[] commonAppData = null;

            if (Directory.Exists(srcAppData))
            {
                appData = Directory.GetFiles(srcAppData);
            }
            if (Directory.Exists(srcCommonAppData))
            {
                commonAppData = Directory.GetFiles(srcCommonAppData);
            }

            if ((appData != null && appData.Length > 0) ||
                (commonAppData != null && commonAppData.Length > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each folder is checked separately, so a missing one doesn't stop the other copy;
        /// separate destinations keep same-named files apart.
        /// </summary>
        public override void DoWork(Logger logger)
        {
            if (Directory.Exists(srcAppData))
            {
                logger.CopyFiles(srcAppData,
                                 searchPattern,
                                 "ProtectTools\\APPDATA",
                                 true);
            }
            if (Directory.Exists(srcCommonAppData))
            {
                logger.CopyFiles(srcCommonAppData,
                                 searchPattern,
                                 "ProtectTools\\ALLUSERSPROFILE",
                                 true);
            }
        }
    }
}
