/*
 * Gathers touchpad diagnostic log files matching SynDiag*.log from one of two folders, chosen by
 * the OS major version: 6 or later uses the user's documents folder, and earlier versions use a
 * folder under Program Files. IsAvailable and DoWork branch on the same flag and check that the
 * folder exists before listing it. When the item is checked on its own and no log exists yet,
 * OnCheck opens Control Panel and shows steps for creating one.
 */
using System;
using System.IO;
using System.Windows;
using System.Diagnostics;
using ConfigInfo;

namespace ConfigInfo.LogItems
{
	/// <summary>
	/// Collect Synaptics Diagnostic logs to help in diagnosing touchpad devices.
	/// </summary>
	class SynapticsDebug : LogItem
	{
		#region Constants
        /// <summary>
        /// IsAvailable and DoWork share this pattern, so whatever counts as available is exactly
        /// what gets copied.
        /// </summary>
        const string _SearchPattern = "SynDiag*.log";
		const string _DestPath = "Synaptics";
		#endregion
		
		#region Member Data
        string _SrcFolderXP = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                                                    @"Synaptics\SynTP");
        string _SrcFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Set in the constructor; it decides which of the two folders every member below reads.
        /// </summary>
        bool _AtLeastVista = true;
		#endregion
		
        #region Constructor
        /// <summary>
        /// Constructor that sets static data 
        /// </summary>
        public SynapticsDebug()
        {
            // For example, major version 6 or higher selects _SrcFolder, while major version 5
            // selects _SrcFolderXP.
            _AtLeastVista = Environment.OSVersion.Version.Major >= 6;
            _Name = "Synaptics Debug Logs";
            _Description = "All SynDiag*.log under " + ((_AtLeastVista) ? _SrcFolder : _SrcFolderXP);
            _AllowSelectionOnNotAvailable = true;
            _SortOrder = SortOrders.SynapticsDebug;
        }
		#endregion

		#region Virtual method overrides
		public override bool IsAvailable()
        {
            bool isAvail = false;

            if (_AtLeastVista)
            {
                // The existence check comes first because Directory.GetFiles throws on a missing
                // folder.
                if (Directory.Exists(_SrcFolder))
                {
                    isAvail = Directory.GetFiles(_SrcFolder, _SearchPattern).Length > 0;
                }
            }
            else
            {
                if (Directory.Exists(_SrcFolderXP))
                {
                    isAvail = Directory.GetFiles(_SrcFolderXP, _SearchPattern).Length > 0;
                }
            }
            return isAvail;
        }

        /// <summary>
        /// A select-all pass returns after the base work, so Control Panel and the message box
        /// never open for each item during select-all.
        /// </summary>
        protected override void OnCheck(bool isSelectingAll)
		{
			// Do default work
            base.OnCheck(isSelectingAll);

            // Don't do this if they are doing the All Selected option
            if (isSelectingAll)
                return;

            // The folder is rescanned on every individual check, so the help appears only while no
            // matching log exists.
            if( ! IsAvailable()) {
                // Open the Control Panel
                System.Diagnostics.Process.Start("CONTROL.EXE", "MAIN.CPL");

				// Don't have data to be counted on the Main dialog (app.ShowDialogs) 
				// Do message box instead.
                MessageBox.Show(LogItem._MainWnd, 
                                "Instructions on how to create a Synaptics debug log file.\n\n" +
                                "Switch to the \"Device Settings\" tab by clicking on the tab.\n" +
                                "1.  Press the Alt, the Shift and the 'I' keys at the same time to " +
                                    "bring up the diagnostics page.\n" +
                                "2.  Click on the \"Collect Diagnostics\" button.\n" +
                                "3.  A message box will come up with a message telling you where " +
                                    "the information was saved.", 
                                "Synaptics Diagnostics Log",
                                MessageBoxButton.OK, 
                                MessageBoxImage.Information);
			}			
		}

        public override void DoWork(Logger logger)
        {
            // A missing folder means nothing is copied and no error is raised.
            if (_AtLeastVista)
            {
                if (Directory.Exists(_SrcFolder))
                {
                    logger.CopyFiles(_SrcFolder, _SearchPattern, _DestPath, false);
                }
            }
            else
            {
                if (Directory.Exists(_SrcFolderXP))
                {
                    logger.CopyFiles(_SrcFolderXP, _SearchPattern, _DestPath, false);
                }
            }
        }
		#endregion
	}
}
