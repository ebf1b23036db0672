/*
 * Declares three log items, each reporting through IsAvailable whether its source exists and
 * copying it in DoWork through the Logger. PlugAndPlay copies setupapi.dev.log from the Windows
 * inf folder. RoxioCreator copies every file from a fixed folder into a RoxioCreatorLogs
 * destination. EventLog copies the System, Application and Security event logs. RoxioCreator and
 * EventLog show an error message when copying fails.
 */
using System;
using System.IO;

namespace ConfigInfo.LogItems
{
    class PlugAndPlay:LogItem
    {

        /// <summary>
        /// Path.Combine throws on a null part, so if SystemRoot is unset the static initializer
        /// fails and the class cannot be used.
        /// </summary>
        private static string _PNPLogFolder = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"),"inf");
        private static string _PNPLogFile = "setupapi.dev.log";

        public PlugAndPlay()
        {
            _Name = "Plug and Play Log";
            _Description = Path.Combine(_PNPLogFolder, _PNPLogFile);
            _SortOrder = SortOrders.PlugAndPlay;
        }
        public override bool IsAvailable()
        {
            // The exact file must exist, not just the folder.
            return File.Exists(Path.Combine(_PNPLogFolder, _PNPLogFile));
        }

        public override void DoWork(Logger logger)
        {
            logger.CopyFiles(_PNPLogFolder, _PNPLogFile, "", false);
        }

    }

	class RoxioCreator : LogItem
	{
		private const string _LogPath = @"C:\System.Sav\Roxio\Creator";
		private const string _DestPath = @"RoxioCreatorLogs";
		public RoxioCreator()
		{
			_Name = "Roxio Creator Logs";
			_Description = @"All files, folders, and sub-folders under C:\System.Sav\Roxio\Creator";
			_SortOrder = SortOrders.RoxioCreator;
		}
		public override bool IsAvailable()
		{
			// Only the folder is checked, so an empty folder still counts as available.
			return Directory.Exists(_LogPath);
		}

		public override void DoWork(Logger logger)
		{
			// CopyFiles is passed "*" and true, and its false result is treated as at least one
			// failed copy.
			if (!logger.CopyFiles(_LogPath, "*", _DestPath, true))
			{
				logger.DisplayErrorMessage(@"Unable to copy one or more files from C:\System.Sav\Roxio\Creator");
			}
		}
	} //class RoxioCreator : LogItem
    class EventLog : LogItem
    {
        public EventLog()
        {
            _Name = "Event Logs";
            _Description = "Backup of Windows System, Application, and Security Event logs";
            _SortOrder = SortOrders.EventLogs;
        }
        public override bool IsAvailable()
        {
            // Always available, so the event logs are attempted on every run.
            return true;
        }

        public override void DoWork(Logger logger)
        {
            // Because && short-circuits, a failed copy stops the remaining ones. For example, if
            // System fails, Application and Security are never tried and a single message is
            // shown.
            bool OK = true;
            OK = OK && logger.CopyEventsLog("System");
            OK = OK && logger.CopyEventsLog("Application");
            OK = OK && logger.CopyEventsLog("Security");
            if(!OK) logger.DisplayErrorMessage("An error occurred copying Events logs");
        }

    } //class EventLog : LogItem
}
