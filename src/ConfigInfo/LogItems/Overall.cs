/*
 * Builds the overall summary log. DoWork runs ProcessXML over a file named ConfigInfo.XML, writes
 * the result into the logger's folder, and copies it to the user's local application data folder.
 * OpenConfigInfoLog opens that copy in Notepad, so it does nothing until DoWork has run at least
 * once. The item is created with _Visible set to false.
 */
using System;
using System.IO;

namespace ConfigInfo.LogItems
{
    class Overall : LogItem
    {
        private static string _OverallLogFilename = "ConfigInfo.log";
        private static string logPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                    _OverallLogFilename);

        /// <summary>
        /// Combining with an empty first part leaves just "ConfigInfo.XML", a relative path
        /// resolved against the process's current directory.
        /// </summary>
        private static string WMIXMLFile = Path.Combine("", "ConfigInfo.XML");
        public Overall()
        {
            _Name = "Overall Summary";
            _Visible = false;
        }

        public static void OpenConfigInfoLog()
        {
            if (File.Exists(logPath))
            {
                System.Diagnostics.Process.Start("NOTEPAD.EXE", "\"" + logPath + "\"");
            }
        }
        public override void DoWork(Logger logger)
        {
            string WMIHistoryLogFile = Path.Combine(logger.LogFolder, _OverallLogFilename);
            Utils.Output wmiHistoryLog = new Utils.Output(WMIHistoryLogFile);
            Utils.ProcessXML processXML = new Utils.ProcessXML(logger);
            processXML.Process(WMIXMLFile, wmiHistoryLog);
            wmiHistoryLog.Close();
            // The output is closed before the copy. Overwrite is true, so a copy left by an
            // earlier run is replaced.
            File.Copy(WMIHistoryLogFile, logPath, true);
        }


    }

}
