/*
 * Gathers one installed program's log and CAB files into the diagnostic output. IsAvailable
 * reports whether any source folder holds a matching file. DoWork passes each existing folder and
 * its pattern to the logger's CopyFiles, placing program-folder files under one destination name
 * and setup-folder logs under another. Both methods look at the disk afresh on every call, so they
 * share nothing except the path fields.
 */
using System;
using System.IO;
using ConfigInfo.WMI;

namespace ConfigInfo.LogItems
{
    class McAfee : LogItem
    {
        private const string _McAfeeProgramFolder   = @"McAfee\Managed VirusScan";
        private const string _SrcSwSetup            = @"C:\SWSetup\McAfeeTP";
        private const string _LogSearchPattern      = "*.log";
        private const string _CabSearchPattern      = "*.cab";
        private const string _DestMcAfeePath        = @"McAfee";
        private const string _DestMcAfeeTP          = @"McAfeeTP";
        /// <summary>
        /// Resolved once per instance from the current Program Files path; the x86 variant below
        /// appends " (x86)" to that same path, so C:\Program Files becomes C:\Program Files (x86)
        /// before the program folder is joined.
        /// </summary>
        private string _SrcProgramFiles             = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                                              _McAfeeProgramFolder);
        private string _SrcProgramFiles86           = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + " (x86)",
                                                              _McAfeeProgramFolder);

        public McAfee()
        {
            _Name = "McAfee Logs";
            _Description = "Logs and CAB files under " + _SrcProgramFiles + "/(x86), and log files under C:\\SWSetup\\McAfeeTP";
            _SortOrder = SortOrders.McAfee;
        }

        public override bool IsAvailable()
        {
            string[] srcFiles64Log = null;
            string[] srcFiles64Cab = null;
            string[] srcFiles86Log = null;
            string[] srcFiles86Cab = null;
            string[] srcTPFiles64Log = null;

            // Each folder is checked first because Directory.GetFiles throws on a missing
            // directory; an array stays null when its folder is absent.
            if (Directory.Exists(_SrcProgramFiles))
            {
                srcFiles64Log = Directory.GetFiles(_SrcProgramFiles, _LogSearchPattern);
                srcFiles64Cab = Directory.GetFiles(_SrcProgramFiles, _CabSearchPattern);
            }
            if (Directory.Exists(_SrcProgramFiles86))
            {
                srcFiles86Log = Directory.GetFiles(_SrcProgramFiles86, _LogSearchPattern);
                srcFiles86Cab = Directory.GetFiles(_SrcProgramFiles86, _CabSearchPattern);
            }
            if (Directory.Exists(_SrcSwSetup))
            {
                srcTPFiles64Log = Directory.GetFiles(_SrcSwSetup, _LogSearchPattern);
            }

            // True as soon as any one of the five searches found at least one file; null and empty
            // arrays both count as nothing found.
            if (((srcFiles64Log != null)   && (srcFiles64Log.Length > 0)) ||
                ((srcFiles64Cab != null)   && (srcFiles64Cab.Length > 0)) ||
                ((srcFiles86Log != null)   && (srcFiles86Log.Length > 0)) ||
                ((srcFiles86Cab != null)   && (srcFiles86Cab.Length > 0)) ||
                ((srcTPFiles64Log != null) && (srcTPFiles64Log.Length > 0)))
                return true;

            return false;
        }

        public override void DoWork(Logger logger)
        {
            // The x86 folder is used only when this first folder does not exist, so when both
            // exist only the first one's files are copied; the setup folder is handled
            // independently.
            if (Directory.Exists(_SrcProgramFiles))
            {
                logger.CopyFiles (_SrcProgramFiles, _LogSearchPattern, _DestMcAfeePath, false);
                logger.CopyFiles (_SrcProgramFiles, _CabSearchPattern, _DestMcAfeePath, false);
            }
            else if (Directory.Exists(_SrcProgramFiles86))
            {
                logger.CopyFiles (_SrcProgramFiles86, _LogSearchPattern, _DestMcAfeePath, false);
                logger.CopyFiles (_SrcProgramFiles86, _CabSearchPattern, _DestMcAfeePath, false);
            }
 
            if (Directory.Exists(_SrcSwSetup))
            {
                logger.CopyFiles (_SrcSwSetup, _LogSearchPattern, _DestMcAfeeTP, false);
            }
        }
    }
}
