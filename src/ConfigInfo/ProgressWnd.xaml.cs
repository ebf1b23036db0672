/*
 * Hosts the progress window, which owns a Logger, starts it once the window's content has
 * rendered, and turns a close request during work into a cancellation. The Logger closes the
 * window itself when work ends; by then IsBusy is false, so that close goes through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace ConfigInfo {
    public partial class ProgressWnd : Window {
        public delegate void OnDisplayMessageBox(string msg, MessageBoxButton msgBtn, MessageBoxImage msgImage);

        bool _Cancelled = false;
        Logger _Logger;

        public ProgressWnd(List<LogItem> logItems) {
            InitializeComponent();

            _Logger = new Logger(logItems, this);

            // Without a displayed window, the window is shrunk to zero size and kept off the
            // taskbar, yet it still opens so the rendered event can start the logger.
            if (!App.DisplayWindow) {
                this.MinHeight = 0;
                this.MinWidth = 0;
                this.Height = 0;
                this.Width = 0;
                WindowStyle = WindowStyle.None;
                ShowInTaskbar = false;
            }
        }

        void Window_ContentRendered(object sender, EventArgs e) {
            _Logger.Start();
        }

        void Window_Closing(object sender, CancelEventArgs e) {
            if (_Logger.IsBusy) {
                _Cancelled = true;
                tbDescription.Text = "Cancelling Operation...Please wait.";
                _Logger.Cancel();
                // Keeps the window open until the worker completes; Cancelled then tells a user
                // cancel apart from a normal finish.
                e.Cancel = true;
            }
        }

        public void DisplayMessageBox(string msg, MessageBoxButton msgBtn, MessageBoxImage msgImage) {
            MessageBox.Show(this, msg, this.Title, msgBtn, msgImage);
        }

        public bool Cancelled {
            get { 
                return _Cancelled; 
            }
        }
    }
}
