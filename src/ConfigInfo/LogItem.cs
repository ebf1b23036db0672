using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using System.Windows;
using System.Management;

namespace ConfigInfo
{
    /// <summary>
    /// Contains all of the information about the logs to be retrieved.
    /// </summary>
    public abstract class LogItem
    {
        /// <summary>
        /// Constant for the "(not available)" text next to the check at the
        /// UI when the log is not available.
        /// </summary>
        private const string LOG_NOT_AVAILABLE = "(not available)";


        protected static MainWnd _MainWnd;             // Keep reference to MainWindow
        protected CheckBox _CheckBox;                  // Holds reference to this log's check
        protected string _Name = "";                   // Holds the Log name
        protected string _Description;                 // Holds the Log description
        protected bool _SelectedByDefault = true;      // Holds the default selection for this log item
        protected bool _Selected;                      // Holds the Selected state
        protected bool _Visible = true;                // Holds the visible flag for this log item
        protected SortOrders _SortOrder = SortOrders.Top; // Holds sorting order value
        protected bool _AllowSelectionOnNotAvailable;

        protected LogItem()
        {
        }

        /// <summary>
        /// This is where the derived instance of LogItem gets its data.
        /// </summary>
        /// <param name="logger">Destination logger</param>
        public abstract void DoWork(Logger logger);


        /// <summary>
        /// Creates the UI element for the check box
        /// </summary>
        /// <returns>Check box widged</returns>
        public CheckBox CreateCheckBoxUI()
        {
            bool isAvailable = IsAvailable();

            _CheckBox = new CheckBox();
            // Availability is read once here, so the label and default check reflect the state at
            // creation time only.
            _CheckBox.Content = Name + (isAvailable ? "" : " " + LOG_NOT_AVAILABLE);
            _CheckBox.ToolTip = Description;

            if (SelectedByDefault)
            {
                // A log that is selected by default but unavailable starts unchecked and
                // unselected.
                if (isAvailable)
                {
                    _CheckBox.IsChecked = true;
                    _Selected = true;
                }
            }

            // Events...
            _CheckBox.Checked += new RoutedEventHandler(CheckBox_Checked);
            _CheckBox.Click += new RoutedEventHandler(CheckBox_Click);
            return _CheckBox;
        }


        /// <summary>
        /// In charge of looking for select/underselect state on the log
        /// and then calling the proper virtual function on the derived class.
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Not used</param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Selection is refused unless the log is available or the derived class allows it, in
            // which case OnCheck gets a chance to make the log available.
            if (IsAvailable() || _AllowSelectionOnNotAvailable)
            {
                // Without a window there is no select-all state to pass to OnCheck, so the check
                // stays on but Selected is left unchanged.
                if (_MainWnd == null)
                {
                    return;
                }

                _Selected = true;
                OnCheck(_MainWnd.IsSelectingAllLogs);

                if (_AllowSelectionOnNotAvailable)
                {
                    // Availability is checked again after OnCheck, since OnCheck may have changed
                    // it; if it is still missing, the check is undone.
                    if (IsAvailable() == false)
                    {
                        _Selected = false;
                        _CheckBox.IsChecked = false;
                    }
                    else
                    {
                        //Remove the ending '(not available)'
                        _CheckBox.Content = Name;
                    }
                }
            }
            else
            {
                // Setting IsChecked to false from inside the Checked handler reverts the user's
                // click on an unavailable log.
                _CheckBox.IsChecked = false;
            }
        }


        /// <summary>
        /// Keeps the Selected state in step with the check box.
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Not used</param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Click also fires after a programmatic revert in CheckBox_Checked, so reading
            // IsChecked here keeps Selected in step with whatever the box shows.
            _Selected = _CheckBox.IsChecked.Value;
        }


        // Return a list of log items
        /// <param name="mainWnd">For passing reference to the MainWnd class</param>
        /// <returns>List of log items</returns>
        public static List<LogItem> InstantiateLogItems(MainWnd mainWnd)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Type[] assemblyTypes = assembly.GetTypes();
            List<LogItem> list = new List<LogItem>();
            // The window is stored in a static field, so it is shared by every item and replaced
            // on each call.
            _MainWnd = mainWnd;

            foreach (Type t in assemblyTypes)
            {
                if (t.IsSubclassOf(typeof(LogItem)))
                {
                    // Every subclass must have a public parameterless constructor; if one does
                    // not, ci is null and Invoke throws.
                    ConstructorInfo ci = t.GetConstructor(System.Type.EmptyTypes);
                    list.Add((LogItem)ci.Invoke(null));
                }
            }
            // Sort list of log items by their sort order #.
            list.Sort(CompareComponentTypes);
            return list;
        }


        /// <summary>
        /// Sets the order in which check boxes appear.
        /// </summary>
        /// <param name="logItemA">LogItem for comparison</param>
        /// <param name="logItemB">LogItem for comparison</param>
        /// <returns>Indicates placement order</returns>
        private static int CompareComponentTypes(LogItem logItemA, LogItem logItemB)
        {
            int sortOrderA = logItemA.SortOrder;
            int sortOrderB = logItemB.SortOrder;

            //Logs that are not visible are placed before logs that are visible
            if (logItemA.Visible && !logItemB.Visible)
                return 1;
            else if (!logItemA.Visible && logItemB.Visible)
                return -1;

            //Logs that are available should always be shown before logs that are not available
            bool aIsAvailable = logItemA.IsAvailable();
            // IsAvailable may touch the file system and runs on every comparison, so sorting costs
            // several disk checks per item.
            bool bIsAvailable = logItemB.IsAvailable();
            if (aIsAvailable && !bIsAvailable)
                return -1;
            else if (!aIsAvailable && bIsAvailable)
                return 1;

            //At this point, both logs share the same visibility and availability,
            //so arrange them based on their sort order.
            if (sortOrderA > sortOrderB)
            {
                return 1;
            }
            else if (sortOrderB > sortOrderA)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// For handling the load of the dervied class when a log's selection
        /// state changes to Checked.  By default, do nothing.
        /// </summary>
        /// <param name="isSelectingAll">
        /// True if user is selecting all of the logs within the UI
        /// </param>
        protected virtual void OnCheck(bool isSelectingAll)
        {
        }


        /// <summary>
        /// Reset the Selected property.
        /// </summary>
        public virtual void OnUnselectAll()
        {
            // Only the flag is cleared; the check box itself is not touched here.
            _Selected = false;
        }


        // Public properties

        /// <summary>
        /// Log name
        /// </summary>
        public string Name
        {
            get { return _Name; }
        }

        public string Description
        {
            get { return _Description; }
        }

        public int SortOrder
        {
            // The enum value is the sort key, so the order of SortOrders members sets the display
            // order, e.g. a lower value appears higher.
            get { return (int)_SortOrder; }
        }

        public bool SelectedByDefault
        {
            get { return _SelectedByDefault; }
        }

        public bool Visible
        {
            get { return _Visible; }
        }


        /// <summary>
        /// Indicates if log is available on system.  Typically this would be
        /// implemented in the derived version of the class.
        /// </summary>
        /// <returns>True if the log is available</returns>
        public virtual bool IsAvailable()
        {
            return true;
        }

        /// <summary>
        /// Holds flag indicating if log file is actually going to to be
        /// retrieved.  For action to occur, this value needs to be set
        /// True by the view layer based on which CheckBoxes are checked.
        /// The logic layer does not directly set this flag since that
        /// logic layer, lives in the derived LogItem class.
        /// </summary>
        public bool Selected
        {
            get
            {
                // Invisible items always count as selected, whatever the box shows.
                return _Selected ||
                        (!_Visible);
            }
        }
    }
}
