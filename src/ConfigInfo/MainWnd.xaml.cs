/*
 * Main window that lists one checkbox per visible LogItem and runs them all through a ProgressWnd
 * when Start is clicked. The context menu's Select All and Unselect All commands act on the list's
 * checkboxes. IsSelectingAllLogs and LogItems expose state to the LogItem objects created with a
 * reference to this window. When App.AutoStart is set, the first render clicks Start itself. When
 * App.DisplayWindow is false, the window is made invisible. After the progress dialog closes, the
 * log may be opened in Notepad and this window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Reflection;

namespace ConfigInfo
{
    /// <summary>
    /// Interaction logic for MainWnd.xaml
    /// </summary>
    public partial class MainWnd : Window
    {
        /// <summary>
        /// True only while SelectAllCommandExecuted is setting the checkboxes. Any code that reads
        /// IsSelectingAllLogs during those checkbox changes sees true, and sees false at every
        /// other time.
        /// </summary>
        private bool _SelectingAllLogs = false;
        private List<LogItem> _LogItems;
        private RoutedUICommand _SelectAllCommand;
        private RoutedUICommand _UnselectAllCommand;

        public MainWnd()
        {
            this.InitializeComponent();
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            Title += " v" + ver.Major + "." + ver.Minor + "." + ver.Build;

            AddLogItems();

            btnStart.Click += new RoutedEventHandler(Start_Click);

            SetupContextMenu();

            // The window is not left unshown. Instead it is shrunk to zero size, stripped of its
            // frame, kept out of the taskbar and placed off-screen at (-100, -100), so it still
            // opens without being seen.
            if (App.DisplayWindow == false)
            {
                MinHeight = 0;
                MinWidth = 0;
                Height = 0;
                Width = 0;
                WindowStyle = System.Windows.WindowStyle.None;
                ShowInTaskbar = false;
                ShowActivated = false;
                WindowStartupLocation = WindowStartupLocation.Manual;
                Top = -100;
                Left = -100;
            }
        }

        /// <summary>
        /// Sets up the context menu for this usercontrol.
        /// </summary>
        private void SetupContextMenu()
        {
            _SelectAllCommand = new RoutedUICommand();
            _UnselectAllCommand = new RoutedUICommand();
            MenuItem selectAll = new MenuItem();
            selectAll.Header = "Select All";
            selectAll.Command = _SelectAllCommand;
            selectAll.CommandBindings.Add(new CommandBinding(_SelectAllCommand, SelectAllCommandExecuted, CanSelectAllCommandExecute));

            MenuItem unselectAll = new MenuItem();
            unselectAll.Header = "Unselect All";
            unselectAll.Command = _UnselectAllCommand;
            unselectAll.CommandBindings.Add(new CommandBinding(_UnselectAllCommand, UnselectAllCommandExecuted, CanUnselectAllCommandExecute));

            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Items.Add(selectAll);
            contextMenu.Items.Add(unselectAll);
            this.lbLogs.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Executes when user selects the 'SelectAll' menu item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAllCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _SelectingAllLogs = true;
            // Each list item is cast to CheckBox, so any other kind of item in lbLogs would throw
            // InvalidCastException here.
            foreach (CheckBox item in lbLogs.Items)
            {
                item.IsChecked = true;
            }
            _SelectingAllLogs = false;
        }

        /// <summary>
        /// 'CanExecute' method for the 'SelectAll' menu item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanSelectAllCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Executes when the 'UnselectAll' menu item is selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnselectAllCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (CheckBox item in lbLogs.Items)
            {
                item.IsChecked = false;
            }
            // Unlike Select All, which sets no flag here, this also calls OnUnselectAll on every
            // LogItem, including those hidden from the list.
            foreach (LogItem logItem in _LogItems)
            {
                logItem.OnUnselectAll();
            }

        }

        /// <summary>
        /// 'CanExecute' method for the 'UnselectAll' menu item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CanUnselectAllCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public bool IsSelectingAllLogs
        {
            get { return _SelectingAllLogs; }
        }

        public List<LogItem> LogItems
        {
            get { return _LogItems; }
        }

        /// <summary>
        /// This function creates all the LogItem objects, and adds them to the appropriate location in the UI.
        /// </summary>
        private void AddLogItems()
        {
            // Every LogItem is kept in _LogItems, even those not Visible. Only the visible ones
            // get a checkbox, but ProgressWnd receives the full list.
            _LogItems = LogItem.InstantiateLogItems(this);

            foreach (LogItem logItem in _LogItems)
            {
                if (logItem.Visible)
                {
                    lbLogs.Items.Add(logItem.CreateCheckBoxUI());
                }
            }
        }

        private void Start_Click(Object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the progress window closes. Only after that may Notepad open
            // the log and this window close, so the collection finishes first.
            ProgressWnd progressWnd = new ProgressWnd(_LogItems);
            progressWnd.Title = Title;
            progressWnd.Owner = this;
            progressWnd.ShowDialog();

            if (App.LaunchNotepad == true)
            {
                global::ConfigInfo.LogItems.Overall.OpenConfigInfoLog();
            }

            this.Close();
        }

        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            if (App.AutoStart == true)
            {
                // Raising ClickEvent on the button runs Start_Click just as a real click would,
                // after the window's content has first been rendered.
                btnStart.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }
        }
    }
}
