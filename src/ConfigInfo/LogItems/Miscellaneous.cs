/*
 * Collects *.log files from a fixed Util folder and from the folder named by the Temp environment
 * variable. IsAvailable is true when either folder holds one, and DoWork copies each existing
 * folder's matches under the name "Util" or "Temp".
 */
using System;
using System.IO;

namespace ConfigInfo.LogItems
{
    class Miscellaneous : LogItem
    {
        private static string srcUtilFolder = @"C:\System.sav\Util";
        /// <summary>
        /// Null when Temp is unset, and Directory.Exists(null) returns false, so both methods then
        /// skip this folder.
        /// </summary>
        private static string srcTempFolder = Environment.GetEnvironmentVariable("Temp");
        private static string searchPattern = "*.log";

        public Miscellaneous()
            : base()
        {
            _Name = "Miscellaneous Logs";
            _Description = "Logs files (*.log) under " + srcUtilFolder + ", and " + srcTempFolder;

            _SortOrder = SortOrders.Miscellaneous;
        }

        public override bool IsAvailable()
        {
            string[] filesList1 = null;
            string[] filesList2 = null;

            if (Directory.Exists(srcUtilFolder))
                filesList1 = Directory.GetFiles(srcUtilFolder, searchPattern);
            if (Directory.Exists(srcTempFolder))
                filesList2 = Directory.GetFiles(srcTempFolder, searchPattern);
 
            // GetFiles here searches only the top level, and a missing folder leaves its list
            // null, so only an existing folder with a match counts.
            if ((filesList1 != null && filesList1.Length > 0) || (filesList2 != null && filesList2.Length > 0))
                return true;
            else
                return false;
        }

        public override void DoWork(Logger logger)
        {
            if (Directory.Exists(srcUtilFolder))
                logger.CopyFiles(srcUtilFolder, searchPattern, "Util", false);
            if (Directory.Exists(srcTempFolder))
                logger.CopyFiles(srcTempFolder, searchPattern, "Temp", false);
        }

    }
}
