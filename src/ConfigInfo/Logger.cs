/*
 * Gathers the selected diagnostic items into a new temporary folder on a background worker, then
 * optionally zips that folder to the desktop. Start creates the folder and the worker. GetLogs
 * walks the LogItem list and passes this logger to each item's DoWork. The public helpers
 * CopyFiles and CopyEventsLog write under that folder. Progress and status text reach the
 * ProgressWnd on the UI thread through ProgressChanged. When the worker finishes, its reference is
 * cleared so IsBusy turns false, and the window is closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Windows;

using Ionic.Zip;

namespace ConfigInfo {
    public class Logger {
        /// <summary>
        /// This is null before Start and after completion, and IsBusy reads it.
        /// </summary>
        BackgroundWorker _BackgroundWorker;
        List<LogItem> _LogItems;
        ProgressWnd _ProgressWnd;
        /// <summary>
        /// A random folder under the temp path, made anew by each Start. CopyFiles and
        /// CopyEventsLog write under it and MakeZip archives it, so those helpers need Start to
        /// have run first.
        /// </summary>
        string _UncompressedFolder;

        public Logger(List<LogItem> logItems, ProgressWnd progWnd) {
            _LogItems = logItems;
            _ProgressWnd = progWnd;
        }

        public void Start() {
            _UncompressedFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(_UncompressedFolder);

            _BackgroundWorker = new BackgroundWorker();
            _BackgroundWorker.WorkerReportsProgress = true;
            _BackgroundWorker.WorkerSupportsCancellation = true;
            _BackgroundWorker.DoWork += new DoWorkEventHandler(GetLogs);
            _BackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            _BackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(GetLogsCompleted);
            _BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// This only requests cancellation; GetLogs checks the flag before each item, so an item
        /// that is already running finishes first.
        /// </summary>
        public void Cancel() {
            if (_BackgroundWorker != null) {
                _BackgroundWorker.CancelAsync();
            }
        }

        void GetLogs(object sender, DoWorkEventArgs e) {
            // Each item and the closing zip stage report two steps each, so percentages divide by
            // totalSteps*2 in integer math. With 3 items, totalSteps is 4 and the divisor is 8, so
            // the reports run 12, 25, 37, 50, 62, 75, then 87 and 100 for the zip stage.
            int totalSteps = _LogItems.Count + 1;   // +1 account for zipping the files
            int step = 0;

            foreach (LogItem logItem in _LogItems) {
                if (_BackgroundWorker.CancellationPending) {
                    e.Cancel = true;
                    break;
                }

                // Skipped or unavailable items still use up their step, so the bar stays
                // proportional.
                if (logItem.Selected && logItem.IsAvailable()) {
                    _BackgroundWorker.ReportProgress(++step * 100 / (totalSteps * 2), logItem.Name);
                    try {
                        logItem.DoWork(this);
                    }
                    catch (Exception ex) {
                        // A failing item is reported and the loop goes on to the next item.
                        DisplayErrorMessage(String.Format("Error occurred while capturing: {0}\n\nError: {1}", logItem.Name, ex.Message));
                    }
                }
                else {
                    _BackgroundWorker.ReportProgress(++step * 100 / (totalSteps * 2));   // keeps progress bar updated
                }

                _BackgroundWorker.ReportProgress(++step * 100 / (totalSteps * 2));   // keeps progress bar updated
            }

            // Checked again because a cancel can arrive during the last item; a cancelled run
            // skips the zip and never reports 100.
            if (!_BackgroundWorker.CancellationPending) {
                if (App.MakeZIP) {
                    _BackgroundWorker.ReportProgress(++step * 100 / (totalSteps * 2), "Compressing configuration information...");
                    if (!MakeZip()) {
                        DisplayErrorMessage("Unable to create zip file on the user's Desktop");
                    }
                }
                else {
                    _BackgroundWorker.ReportProgress(++step * 100 / (totalSteps * 2));   // keeps progress bar updated
                }
                _BackgroundWorker.ReportProgress(++step * 100 / (totalSteps * 2));       // keeps progress bar updated
            }
            else {
                e.Cancel = true;
            }
        }

        bool MakeZip() {
            bool retVal = false;

            try {
                ZipFile zip = new ZipFile();
                // The name carries only today's date, so runs on the same day target the same
                // file.
                string destFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                                                       String.Format("ConfigInfo_{0}.zip", DateTime.Today.ToString("yyyyMMdd")));
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                zip.AddDirectory(_UncompressedFolder);
                zip.Save(destFile);
                retVal = true;
            }
            catch {}

            // Any exception while building or saving the archive leaves this false.
            return retVal;
        }

        void ProgressChanged(object sender, ProgressChangedEventArgs e) {
            _ProgressWnd.progressBar.Value = e.ProgressPercentage;
            if (e.UserState != null) {
                _ProgressWnd.tbDescription.Text = e.UserState.ToString();
            }
        }

        void GetLogsCompleted(object sender, RunWorkerCompletedEventArgs e) {
            _ProgressWnd.tbDescription.Text = "Completed";
            // This must be cleared before Close, because Window_Closing cancels the close while
            // IsBusy is true; swapping these lines would leave the window open.
            _BackgroundWorker = null;       // tells IsBusy property that work is done
            _ProgressWnd.Close();
        }

        public void DisplayErrorMessage(string errMsg) {
            DisplayMessageBox(errMsg, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void DisplayMessageBox(string msg, MessageBoxButton msgBtn, MessageBoxImage msgImage) {
            if (App.DisplayWindow) {
                // Errors can be raised on the worker thread, so the box is marshalled to the
                // window's thread. Invoke is synchronous, so the worker waits until the box is
                // dismissed. When no window is displayed, the message is dropped.
                _ProgressWnd.Dispatcher.Invoke(new ProgressWnd.OnDisplayMessageBox(_ProgressWnd.DisplayMessageBox), 
                                               new object[] {msg, msgBtn, msgImage});
            }
        }

        /// <summary>
        /// Copies files matching the pattern from srcFolder into the same relative folder under the
        /// temp folder, overwriting earlier copies. When asked, it recurses into every subfolder
        /// with the same pattern, so a subfolder Old under relDestFolder Logs goes to Logs\Old.
        /// Returns false if any level throws, but later subfolders are still tried.
        /// </summary>
        public bool CopyFiles(string srcFolder, string srcFileOrPattern, string relDestFolder, bool copySubFolders) {
            bool retVal = false;
            try {
                DirectoryInfo dirInfo = new DirectoryInfo(srcFolder);
                FileInfo[] files = dirInfo.GetFiles(srcFileOrPattern);
                
                string destFolder = Path.Combine(_UncompressedFolder, relDestFolder);
                if (!Directory.Exists(destFolder)) {
                    Directory.CreateDirectory(destFolder);
                }

                foreach (FileInfo file in files) {
                    File.Copy(file.FullName, Path.Combine(destFolder, file.Name), true);
                }

                if (copySubFolders) {
                    DirectoryInfo[] dirs = dirInfo.GetDirectories();
                    retVal = true;
                    foreach (DirectoryInfo dir in dirs) {
                        if (!CopyFiles(dir.FullName, srcFileOrPattern, Path.Combine(relDestFolder, dir.Name), true)) {
                            retVal = false;
                        }
                    }
                }
                else {
                    retVal = true;
                }
            }
            catch {}

            return retVal;
        }

        /// <summary>
        /// Runs cmd minimized; wait is in seconds and 0 means do not wait. The initial code is
        /// returned whenever no exit code is read: with no wait, after a timeout (where only
        /// CloseMainWindow is sent), or when Start returns false. Launch failures return the Win32
        /// native error code and other exceptions return 65535.
        /// </summary>
        public static int Spawn(string cmd, string args, int wait) {
            System.Diagnostics.Process proc = new System.Diagnostics.Process();
            int exitCode = 61440;
            try {
                proc.StartInfo.FileName = cmd;
                proc.StartInfo.Arguments = args;
                proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;

                if (proc.Start()) {      // started the process correctly
                    if (wait > 0) {      // caller wants to wait for the process to end
                        if (!proc.WaitForExit(wait * 1000)) {    // timed out waiting for process to end
                            proc.CloseMainWindow();
                        }
                        else {
                            exitCode = proc.ExitCode;
                        }
                    }
                }

                proc.Close();
            }
            catch (System.ComponentModel.Win32Exception e) {
                exitCode = e.NativeErrorCode;
            }
            catch (Exception) {
                exitCode = UInt16.MaxValue;
            }
            return exitCode;
        }

        public bool CopyEventsLog(string strLogName) {                        
            bool retVal = true;
            // Major version 6 and later gets the .evtx extension, earlier versions .evt.
            string strDestLogName = strLogName + "." + ((Environment.OSVersion.Version.Major >= 6) ? "evtx" : "evt");

            try {
                ConnectionOptions co = new ConnectionOptions();
                co.EnablePrivileges = true;             // enable "backup" privilege - a MUST for the method below for copying .evt files
                ManagementScope scope = new ManagementScope(@"root\cimv2", co);
                scope.Connect();
                // The name is escaped because it sits inside a quoted WQL string.
                ObjectQuery oQuery = new ObjectQuery("SELECT * FROM Win32_NTEventlogFile WHERE LogfileName = '" + EscapeWql(strLogName) + "'");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, oQuery);
                // Only the first matching log is backed up. The method returns true even when no
                // log matches, and false only when an exception occurs.
                foreach (ManagementObject mObj in searcher.Get()) {
                    mObj.InvokeMethod("BackupEventLog", new object[] {Path.Combine(_UncompressedFolder, strDestLogName)});
                    break;
                }
            }
            catch {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Uses the default management scope without extra privileges; any error counts as not
        /// found.
        /// </summary>
        public static bool FindEventsLog(string EventLog) {
            try {
                WqlObjectQuery oQuery = new WqlObjectQuery("SELECT * FROM Win32_NTEventlogFile WHERE LogfileName = '" + EscapeWql(EventLog) + "'");
                ManagementObjectSearcher oSearcher = new ManagementObjectSearcher(oQuery);
                if (oSearcher.Get().Count > 0) {
                    return true;
                }
            }
            catch {}

            return false;
        }

        static string EscapeWql(string value) {
            if (value == null) {
                return value;
            }
            // Backslashes are doubled before quotes are escaped, or the backslash added for a
            // quote would be doubled too; a'b becomes a\'b and C:\x becomes C:\\x.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public bool IsBusy {
            get { 
                return _BackgroundWorker != null; 
            }
        }

        public string LogFolder {
            get {
                return _UncompressedFolder; 
            }
        }
    }
}
