/*
 * Turns a configuration XML file into a formatted report. Process writes a versioned title, loads
 * the file and walks the root's children, sending "class" elements to StdWMI.ProcessClass and
 * "custom" elements to ProcessCustom, which calls the public method of this class named by the
 * "name" attribute with the element and the Output. Builtin_Summary repeats that dispatch for its
 * "method" children and runs "pvtcmd" children through PrivateWMI, translating results via
 * GetValueDescription. The Builtin_ and Prop_ methods are those reflection targets, so the XML
 * depends on their names and (XmlNode, Output) signature.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using ConfigInfo.WMI;

namespace ConfigInfo.Utils
{
    class ProcessXML
    {
        /// <summary>
        /// Matches XmlNode.Name for comment nodes, which is how comments are skipped while walking
        /// children; element names are otherwise compared case-insensitively, while attribute names
        /// are looked up exactly by GetNamedItem.
        /// </summary>
        public const string xmlComment   = "#comment";
        public const string xmlAlias     = "alias";
        public const string xmlName      = "name";
        public const string xmlClass     = "class";
        public const string xmlCustom    = "custom";
        public const string xmlProp      = "prop";
        public const string xmlPvtcmd    = "pvtcmd";
        public const string xmlCommand   = "command";
        public const string xmlCmdType   = "cmdtype";
        public const string xmlBuffsize  = "buffsize";
        public const string xmlOffset    = "offset";
        public const string xmlBitmask   = "bitmask";
        public const string xmlMethod    = "method";
        public const string xmlData      = "data";
        public const string xmlValue     = "value";
        public const string xmlDescription= "description";
        public const string xmlKey       = "key";
        public const string xmlCond      = "cond";
        public const string xmlUnit      = "unit";
        /// <summary>
        /// Holds one "pvtcmd" element's attributes as raw strings; any attribute missing from the
        /// element stays null, and the display label comes from "alias" rather than "name".
        /// </summary>
        public class WMIPvtProperty
        {
            public string    Name;
            public string    Command;
            public string    CmdType;
            public string    BuffSize;
            public string    Offset;
            public string    Bitmask;

            public WMIPvtProperty (XmlAttributeCollection attrCol)
            {
                Name     = ProcessXML.GetAttribute (attrCol, xmlAlias);
                Command  = ProcessXML.GetAttribute (attrCol, xmlCommand);
                CmdType  = ProcessXML.GetAttribute (attrCol, xmlCmdType);
                BuffSize = ProcessXML.GetAttribute (attrCol, xmlBuffsize);
                Offset   = ProcessXML.GetAttribute (attrCol, xmlOffset);
                Bitmask  = ProcessXML.GetAttribute (attrCol, xmlBitmask);
            }
        }

        /// <summary>
        /// Used only to show error messages when Process fails.
        /// </summary>
        private Logger _Logger;

        public ProcessXML (Logger logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Returns false when the file is missing or any other exception escapes, including
        /// failures in reflected methods, which MethodInfo.Invoke wraps in
        /// TargetInvocationException so the shown message is the wrapper's. An
        /// EncoderFallbackException stops processing early but still returns true.
        /// </summary>
        public bool Process (string cfgXML, Output log)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            Version  version = assembly.GetName().Version;

            log.Title(String.Format("Configuration Information Log v{0}.{1}.{2}",
                version.Major,
                version.Minor,
                version.Build));

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load (cfgXML);
                XmlNode root = doc.DocumentElement;
                IEnumerator ienum = root.GetEnumerator();
                while (ienum.MoveNext())
                {
                    XmlNode rootItem = (XmlNode)ienum.Current;

                    // Tag names are compared case-insensitively, so <Class> and <CUSTOM> dispatch
                    // like lowercase tags; anything else gets an "Unkown tag" line and processing
                    // continues with the next child.
                    if (rootItem.Name != xmlComment)
                    {
                        if (String.Compare (rootItem.Name, xmlClass, true) == 0)
                        {
                            StdWMI.ProcessClass (rootItem, log);
                        }
                        else if (String.Compare (rootItem.Name, xmlCustom, true) == 0)
                        {
                            ProcessCustom (rootItem, log);
                            log.WriteLine();
                        }
                        else
                        {
                            log.WriteLine ("Unkown tag: " + rootItem.Name);
                            log.WriteLine();
                        }
                    }
                }

                log.WriteLine();
            }
            catch (FileNotFoundException)
            {
                _Logger.DisplayErrorMessage("Input file '" + cfgXML + " not found");
                return false;
            }
            catch(EncoderFallbackException)
            {
            }
            catch (Exception e)
            {
                _Logger.DisplayErrorMessage("Error occurred: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The header is written only when an alias attribute exists and the call made only when a
        /// name attribute exists, so an element with neither writes nothing. GetMethod by name
        /// alone finds public methods only, and Invoke throws unless the method takes exactly an
        /// XmlNode and an Output, which Process then reports as an error.
        /// </summary>
        private void ProcessCustom (XmlNode node, Output log)
        {
            XmlAttributeCollection attrCol = node.Attributes;

            XmlNode item = attrCol.GetNamedItem (xmlAlias);
            if (item != null)
            {
                log.Header(item.Value);
            }

            item = attrCol.GetNamedItem (xmlName);
            if (item != null)
            {
                MethodInfo mi = GetType().GetMethod(item.Value);
                if (mi != null)
                {
                    object[] arguments = new object[] {node, log};
                    mi.Invoke(this, arguments);
                }
                else
                {
                    log.WriteLine ("Error: Custom method not found: " + item.Value);
                }
            }
        }

        /// <summary>
        /// Returns null both when the collection is null, as it is for text and comment nodes, and
        /// when the attribute is absent, so callers can pass any node's Attributes.
        /// </summary>
        public static string GetAttribute(XmlAttributeCollection attrCol, string Item)
        {
            if (attrCol != null) 
            {
                XmlNode item = attrCol.GetNamedItem(Item);
                if (item != null)
                {
                    return item.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// The parameter is reused as the loop variable, which works because the enumerator was
        /// taken from the original node beforehand.
        /// </summary>
        public void Builtin_Summary (XmlNode node, Output log)
        {
            IEnumerator ienum = node.GetEnumerator();
            while (ienum.MoveNext())
            {
                node = (XmlNode)ienum.Current;

                if (node.Name != xmlComment)
                {
                    if (String.Compare(node.Name, xmlPvtcmd, true) == 0)
                    {
                        uint Result = 0;
                        WMIPvtProperty cmd = new WMIPvtProperty(node.Attributes);
                        // When the private command fails, nothing is logged for this element, not
                        // even its label.
                        if (PrivateWMI.XmlExecuteMethod(cmd.Command, cmd.CmdType, cmd.BuffSize, cmd.Offset, cmd.Bitmask, ref Result))
                        {
                            string Value = Result.ToString();
                            Value = GetValueDescription(node, Value);
                            log.FieldValue(cmd.Name, Value);
                        }
                    }
                    else if (String.Compare(node.Name, xmlMethod, true) == 0)
                    {
                        // A method element without a name attribute is skipped silently; a name
                        // that matches no public method is logged as an error under the element's
                        // alias.
                        XmlNode nameItem = node.Attributes.GetNamedItem(xmlName);
                        if (nameItem != null)
                        {
                            MethodInfo mi = GetType().GetMethod(nameItem.Value);
                            if (mi != null)
                            {
                                object[] arguments = new object[] {node, log};
                                mi.Invoke(this, arguments);
                            }
                            else
                            {
                                log.FieldValue (GetAttribute(node.Attributes, xmlAlias), "Error:'" + nameItem.Value + "' method not found");
                            }
                        }
                    }
                    else
                    {
                        log.WriteLine ("Error: Unkown tag: " + node.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Only direct child elements named "data" are searched, and their "value" must equal the
        /// string exactly; the first match that also has a description wins. A result of 1 with
        /// &lt;data value="1" description="On"/&gt; yields "On", while a result of 2 with no
        /// matching element comes back as "2".
        /// </summary>
        public static string GetValueDescription (XmlNode node, string value)
        {
            XmlNodeList nodeList = node.SelectNodes (ProcessXML.xmlData);
            foreach (XmlNode descrNode in nodeList)
            {
                if (GetAttribute (descrNode.Attributes, xmlValue) == value)
                {
                    string description = GetAttribute(descrNode.Attributes, xmlDescription);
                    if (description != null)
                        return description;
                }
            }

            return value;
        }

        public void Prop_PowerSource(XmlNode node, Output log)
        {
            // Only PowerLineStatus.Online gives "AC"; Offline and Unknown both report "DC".
            log.FieldValue (GetAttribute(node.Attributes, xmlAlias), ((System.Windows.Forms.PowerLineStatus.Online == SystemInformation.PowerStatus.PowerLineStatus) ? "AC" : "DC"));
        }

        public void Prop_ConnectedDisplay (XmlNode node, Output log)
        {
            string ConnectedDisplays, DisplayVersion, ProductType, TouchSensitiveQButtons;
            // On success four fields are logged, and only the first uses the element's alias as
            // its label; on failure just the alias line with "Not available".
            if (PrivateWMICmds.GetDisplayDevices (out ConnectedDisplays, out DisplayVersion, out ProductType, out TouchSensitiveQButtons))
            {
                log.FieldValue (GetAttribute(node.Attributes, xmlAlias), ConnectedDisplays);
                log.FieldValue ("Video/Hotkey Version", DisplayVersion);
                log.FieldValue ("Product Type", ProductType);
                log.FieldValue ("Touch Sensitive Q Menu Buttons", TouchSensitiveQButtons);
            }
            else
            {
                log.FieldValue(GetAttribute(node.Attributes, xmlAlias), "Not available");
            }
        }

        public void Prop_WarrantyStartDate (XmlNode node, Output log)
        {
            string WarrantyStartDate = "";
            // The call's return value is ignored, so whatever string it assigns to the out
            // parameter is logged.
            PrivateWMICmds.GetWarrantyDate (out WarrantyStartDate);
            log.FieldValue(GetAttribute(node.Attributes, xmlAlias), WarrantyStartDate);
        }

        public void Prop_WirelessStatus(XmlNode node, Output log)
        {
            // Each of the four device types adds a presence line, plus an enabled or disabled line
            // only when present. With WLAN present and enabled but Bluetooth absent, the list
            // starts "WLAN Device Available", "WLAN Device Enabled", "Bluetooth Device Not
            // Available". All lines are logged as one field.
            System.Collections.Generic.List<string> Values = new System.Collections.Generic.List<string>();
            PrivateWMICmds.WirelessDevice wifi = new PrivateWMICmds.WirelessDevice(PrivateWMICmds.WirelessType.WLAN);
            Values.Add ("WLAN Device " + ((wifi.Present == true) ? "" : "Not ") + "Available");
            if (wifi.Present)
                Values.Add ("WLAN Device " + ((wifi.Enabled == true) ? "Enabled"   : "Disabled" ));
            PrivateWMICmds.WirelessDevice bt = new PrivateWMICmds.WirelessDevice(PrivateWMICmds.WirelessType.Bluetooth);
            Values.Add ("Bluetooth Device " + ((bt.Present == true) ? "" : "Not ") + "Available");
            if (bt.Present)
                Values.Add ("Bluetooth Device " + ((bt.Enabled == true) ? "Enabled"   : "Disabled"));
            PrivateWMICmds.WirelessDevice wwan = new PrivateWMICmds.WirelessDevice(PrivateWMICmds.WirelessType.WWAN);
            Values.Add ("WWAN Device " + ((wwan.Present == true) ? "" : "Not ") + "Available");
            if (wwan.Present)
                Values.Add ("WWAN Device " + ((wwan.Enabled == true) ? "Enabled"   : "Disabled"));
            PrivateWMICmds.WirelessDevice gps = new PrivateWMICmds.WirelessDevice(PrivateWMICmds.WirelessType.GPS);
            Values.Add ("GPS Device " + ((gps.Present == true) ? "" : "Not ") + "Available");
            if (gps.Present)
                Values.Add ("GPS Device " + ((gps.Enabled == true) ? "Enabled"   : "Disabled"));

            log.FieldValue ("Wireless Status", Values);
        }

        public void Builtin_DisplayProperties (XmlNode node, Output log)
        {
            Display edid = new Display();
            // Nothing is logged when no EDID data was read; otherwise only the first entry is
            // shown, and its optional fields are skipped when empty.
            if (edid.Data.Length > 0)
            {
                log.FieldValue("Monitor", edid._DisplayDevice.DeviceString);
                log.FieldValue("EDID Version", edid.Data[0].Version);
                log.FieldValue("Manufacturer/Product ID", edid.Data[0].ManufacturerID + edid.Data[0].ProductID);
                // F01 is fixed-point with one decimal, so a size of 15.58 is written as 15.6.
                log.FieldValue("Display Size", edid.Data[0].DisplaySize.ToString("F01"));
                if (edid.Data[0].ModelName.Length > 0)
                {
                    log.FieldValue("Model Name", edid.Data[0].ModelName);
                }
                if (edid.Data[0].SerialNumber.Length > 0)
                {
                    log.FieldValue("Serial Number", edid.Data[0].SerialNumber);
                }
                if (edid.Data[0].ManufactureDate.Length > 0)
                {
                    log.FieldValue("Manufacture Date", edid.Data[0].ManufactureDate);
                }
                // The resolution is logged for the current settings, independent of which
                // monitor's EDID was shown.
                Display.DisplaySettings settings = new Display.DisplaySettings(Display.DisplaySettings.ENUM_CURRENT_SETTINGS);
                log.FieldValue("Resolution", settings.ToString());
            }
        }

        public void Builtin_F10Setup(XmlNode node, Output log)
        {
            System.Collections.Generic.List<string> Settings = new System.Collections.Generic.List<string>();
            string name;
            // Each child's "name" attribute is collected; children without one, including comments
            // and text nodes whose Attributes is null, are passed over.
            foreach (XmlNode n in node.ChildNodes)
            {
                name = GetAttribute(n.Attributes, xmlName);
                if (name != null)
                {
                    Settings.Add(name);
                }
            }

            System.Collections.Generic.List<PublicWMI.F10Setting> F10Settings = PublicWMI.F10Setting.GetList(Settings);
            // An empty result is treated as the public WMI settings being unavailable, so this
            // message replaces any settings.
            if (F10Settings.Count == 0)
            {
                log.WriteLine("    IXVEVO WMI (Public) is not supported on this platform");
            }
            else
            {
                // A section header is written whenever the setting path changes, with a blank line
                // before every header but the first. Paths A, A, B give section A with two lines,
                // a blank line, then section B with one; a path that reappears later gets a fresh
                // header.
                string path = "";
                foreach (PublicWMI.F10Setting Setting in F10Settings)
                {
                    if (path != Setting.Path)
                    {
                        if (path != "")
                        {
                            log.WriteLine();
                        }
                        path = Setting.Path;
                        log.Section(path);
                    }
                    // Names are right-aligned in a 60-character column so the values line up after
                    // the colon.
                    log.WriteLine("{0,60}: {1}", Setting.Name, Setting.Value);
                }
            }
        }

        public void Builtin_USBConnectionTree (XmlNode node, Output log)
        {
            USBTree.GetUSBConnectionTree (log);
        }

        public void Builtin_InfoBOM(XmlNode node, Output log)
        {
            // The file's whole text goes into the log unchanged; a missing file yields the single
            // line "File not found".
            string infoBomFile = "C:\\System.sav\\Info.bom";
            if (File.Exists(infoBomFile))
                log.WriteLine(File.ReadAllText(infoBomFile));
            else
                log.WriteLine("File not found");
        }
    }
}
