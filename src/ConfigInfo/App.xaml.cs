using System.Windows;

namespace ConfigInfo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// When the application starts, this routine will parse any parameters
        /// given on the famous "Command Line"
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
			// Parse input parameters
			if( e.Args != null) {
				// Switches are case-insensitive and their order does not matter. Unknown arguments
				// are ignored, and repeating a switch changes nothing.
				foreach( string arg in e.Args) {
					// Don't open notepad
					if( string.Compare( arg, "/NONOTEPAD", true) == 0) {
						_LaunchNotepad = false;
					}
					// Don't display the UI, do the work
					else if( string.Compare( arg, "/NODIALOG", true) == 0) {
						_DisplayWindow = false;
					}
					// Auto start 
					else if( string.Compare( arg, "/AUTOSTART", true) == 0) {
						_AutoStart = true;
					}
					// Don't make cab file or zip archive
                    else if (string.Compare(arg, "/NOCAB", true) == 0 || string.Compare(arg, "/NOZIP", true) == 0)
                    {
						// /NOCAB and /NOZIP are synonyms, so either one turns off the archive.
						_MakeZIP = false;
					}
				}
			}
			
			// Can't have No Dialog, but start anyway
			if( ! _DisplayWindow) {
				// Without a window nothing could start the collection, so /NODIALOG forces auto
				// start. This runs after the loop, so it holds whatever position the switch had.
				_AutoStart = true;
			}
			
			// And let the system do the rest
            base.OnStartup(e);
        }

        #region Static Methods
		/// <summary>
		/// False if the /NONOTEPAD option was used in the command line.
		/// </summary>
		public static bool LaunchNotepad {
			get {
				return App._LaunchNotepad;
			}
		}
		
		/// <summary>
		/// False if the /NODIALOG option was used in the command line.
		/// </summary>
		public static bool DisplayWindow {
			get {
				return App._DisplayWindow;
			}
		}
		/// <summary>
		/// True if the /AUTOSTART or /NODIALOG option was used on the command line.
		/// </summary>
		public static bool AutoStart {
			get {
				return App._AutoStart;
			}
		}
		
		/// <summary>
		/// True if neither the /NOCAB nor the /NOZIP option was used on the command line.
		/// </summary>
		public static bool MakeZIP {
			get {
				return App._MakeZIP;
			}
		}
        #endregion
		
        #region Member Data
        /// <summary>
        /// These are the defaults with no switches. All four are final before base.OnStartup runs.
        /// </summary>
        protected static bool _LaunchNotepad = true;
        protected static bool _DisplayWindow = true;
        protected static bool _AutoStart = false;
        protected static bool _MakeZIP = true;
        #endregion
    }
}
