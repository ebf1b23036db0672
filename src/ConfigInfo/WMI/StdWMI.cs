using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using ConfigInfo.Utils;
using Microsoft.Win32;


    namespace ConfigInfo.WMI
    {
    /// <summary>
    /// Class for obtaining some standard WMI values.
    /// </summary>
    public class StdWMI
    {
        /// <summary>
        /// Internal class to hold attributes for a class element in the XML 
        /// </summary>
        public class WMIClass
        {
            /// <summary>
            /// Retreives attribute values from the &lt;class&gt; element.
            /// </summary>
            public WMIClass(XmlAttributeCollection attrCol)
            {
                Alias = ProcessXML.GetAttribute(attrCol, "alias");
                Name = ProcessXML.GetAttribute(attrCol, "name");
                Key = ProcessXML.GetAttribute(attrCol, "key");
                Cond = ProcessXML.GetAttribute(attrCol, "cond");
                Value = ProcessXML.GetAttribute(attrCol, "value");
                if (Alias == null)
                {
                    Alias = Name;
                }
            }
            /// <summary>
            /// Alias of class, used for display
            /// </summary>
            public string Alias;
            /// <summary>
            /// Class name to be retreived from WMI
            /// </summary>
            public string Name;
            /// <summary>
            /// Key name for specific instance
            /// </summary>
            public string Key;
            /// <summary>
            /// Condition to check to know if correct instance is found 
            /// </summary>
            public string Cond;
            /// <summary>
            /// Value to use in condition check
            /// </summary>
            public string Value;
        }
        /// <summary>
        /// Internal class to hold attributes for a prop element in the XML 
        /// </summary>
        public class WMIProperty
        {
            /// <summary>
            /// Retreives attribute values from the &lt;prop&gt; element.
            /// </summary>
            public WMIProperty(XmlAttributeCollection attrCol)
            {
                Alias = ProcessXML.GetAttribute(attrCol, "alias");
                Name = ProcessXML.GetAttribute(attrCol, "name");
                Unit = ProcessXML.GetAttribute(attrCol, "unit");
                if (Alias == null)
                {
                    Alias = Name;
                }
            }
            /// <summary>
            /// Alias of property, used for display
            /// </summary>
            public string Alias;
            /// <summary>
            /// Property name to be retreived from WMI
            /// </summary>
            public string Name;
            /// <summary>
            /// Units for property value
            /// </summary>
            public string Unit;
        }
        /// <summary>
        /// Process a particular WMI class.
        /// </summary>
        /// <param name="node">The node containing the class attributes.</param>
        /// <param name="log">The output buffer to display the results.</param>
        public static void ProcessClass(XmlNode node, Output log)
        {
            // The class element supplies the WMI class name, an optional display alias that falls
            // back to the name, and an optional key/cond/value filter on instances.
            WMIClass classInfo = new WMIClass(node.Attributes);
            WMIProperty propInfo = null;
            bool vista;

            if (classInfo.Alias != null)
            {
                log.Header(classInfo.Alias);
            }
            if (classInfo.Name == null)
            {
                log.WriteLine("Class name missing");
                return;
            }

            try
            {
                int rows = 0;
                // Any failure from here on, such as an unknown class name or a denied query, is
                // swallowed by the outer catch, so the section prints only its header.
                ManagementClass wmiClass = new ManagementClass(classInfo.Name);

                ManagementObjectCollection oc = wmiClass.GetInstances();
                foreach (ManagementObject mo in oc)
                {
                    // This check runs before the key filter, so a controller without a vertical
                    // resolution is never shown, whatever the XML asks for.
                    if (classInfo.Name == "Win32_VideoController" && mo["CurrentVerticalResolution"] == null)
                    {
                        /*
                         * There are some video controllers for remote desktop support 
                         * which have NULL currentVerticalResolution values, so skip them
                         */

                        continue;
                    }

                    // The filter applies only when both key and cond are given; with either one
                    // missing, every instance is listed.
                    if (classInfo.Key != null && classInfo.Cond != null)
                    {
                        // A null key value is passed as null, which IsValidKey accepts only for
                        // SEQ against the literal text "NULL".
                        if (!IsValidKey(classInfo.Value, classInfo.Cond, (mo[classInfo.Key] == null ? null : mo[classInfo.Key].ToString())))
                        {
                            continue;
                        }
                    }

                    // The prop list is read again for each instance, and a new WMIProperty is
                    // built each time. This matters because the unit handling below can set Unit
                    // to null on the object it was given.
                    XmlNodeList list = node.SelectNodes("prop");
                    foreach (XmlNode xmlProp in list)
                    {
                        string strInfo = null;

                        propInfo = new WMIProperty(xmlProp.Attributes);
                        /*
                         * This seems to be read from the directory for Vista and later.
                         * Consequently we fail accessing it as a normal user, so read it directly from Registry.
                         */
                        if (classInfo.Name == "Win32_OperatingSystem" && propInfo.Name == "UserAccountControl")
                        {
                            vista = IsAtLeastWinVista();
                            if (vista)
                            {
                                int UAC;

                                // The registry read falls back to 0 when the value is missing,
                                // which is shown as "Off". Before Vista, strInfo stays null, so
                                // the row is left out.
                                int.TryParse(((int)Registry.GetValue(
                                    @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Policies\System",
                                    "EnableLUA", 0)).ToString(), out UAC);

                                strInfo = UAC > 0 ? "On" : "Off";
                            }
                        }
                        else
                            try
                            {
                                // A null property value throws here and the inner catch skips only
                                // that property, so missing values produce no row rather than
                                // ending the class.
                                if (mo[propInfo.Name].GetType().IsArray)
                                {
                                    // Array properties are assumed to be string arrays and are
                                    // joined with spaces, which leaves a trailing space. A
                                    // non-string array throws and the property is skipped.
                                    foreach (string strValue in (string[])mo[propInfo.Name])
                                    {
                                        strInfo += strValue + ' ';
                                    }
                                }
                                else
                                {
                                    strInfo = mo[propInfo.Name].ToString();
                                    if (classInfo.Name == "Win32_Battery" && propInfo.Name == "EstimatedRunTime")
                                    {
                                        // Run times above 10000 are treated as not available, and
                                        // the unit is cleared so no "Minutes" suffix is added.
                                        if ((uint)mo[propInfo.Name] > 10000)
                                        {
                                            propInfo.Unit = null;
                                            strInfo = "Unavailable";
                                        }
                                    }
                                    else if (classInfo.Name == "Win32_DiskDrive" && propInfo.Name == "SerialNumber")
                                    {
                                        strInfo = ASCIItoString(mo[propInfo.Name].ToString());
                                    }
                                    else if (((classInfo.Name == "Win32_DiskDrive" || classInfo.Name == "Win32_LogicalDisk") && propInfo.Name == "Size") ||
                                        (classInfo.Name == "Win32_PhysicalMemory" && propInfo.Name == "Capacity") ||
                                        (classInfo.Name == "Win32_ComputerSystem" && propInfo.Name == "TotalPhysicalMemory") ||
                                        (classInfo.Name == "Win32_VideoController" && propInfo.Name == "AdapterRAM"))
                                    /*
                                     * From MSDN System.Management Class, ManagementObject.Item Property (String):
                                     * "Of the value types, Integer and Unsigned Integer values are returned as Int32
                                     * regardless of their specified length in the WMI schema. Other numeric Type values
                                     * generally are returned in their original length. The only exception is
                                     * Char which, when returned through this property, is interpreted as a Byte."
                                     */
                                    {
                                        double dblValue;

                                        // AdapterRAM is read as uint and the other sizes as
                                        // UInt64; casting to the wrong boxed type would throw and
                                        // drop the row.
                                        if (propInfo.Name == "AdapterRAM")
                                        {
                                            dblValue = (uint)mo[propInfo.Name];
                                        }
                                        else
                                        {
                                            dblValue = (UInt64)mo[propInfo.Name];
                                        }

                                        // Sizes of 1 GiB or more are shown in GB, smaller ones in
                                        // MB, with two decimals. For example, 8589934592 bytes
                                        // shows as "8.00 GB" and 536870912 shows as "512.00 MB".
                                        if (dblValue >= 1073741824.0)
                                        {
                                            dblValue /= 1073741824.0;
                                            strInfo = dblValue.ToString("F") + " GB";
                                        }
                                        else
                                        {
                                            dblValue /= 1048576.0;
                                            strInfo = dblValue.ToString("F") + " MB";
                                        }
                                    }
                                    else if (classInfo.Name == "Win32_SystemDriver" && propInfo.Name == "PathName")
                                    {
                                        // The leading "\??\" prefix is removed so the path can be
                                        // opened as a normal file when reading its version.
                                        if (strInfo.StartsWith(@"\??\"))
                                        {
                                            strInfo = strInfo.Remove(0, 4);
                                        }

                                        // The driver row is written directly here, and strInfo is
                                        // cleared afterwards so the shared output below does not
                                        // write it again. Because of that, rows is not incremented
                                        // for drivers.
                                        log.FieldValue(propInfo.Alias, strInfo);

                                        string strProvider = "";
                                        string strVersion = "";

                                        if (GetFileVersionInfo(strInfo, ref strProvider, ref strVersion))
                                        {
                                            log.FieldValue("Provider", strProvider);
                                            log.FieldValue("Version", strVersion);
                                        }
                                        strInfo = null;
                                    }
                                    else if (propInfo.Name == "CurrentNumberOfColors" ||
                                        propInfo.Unit == "Bytes" || propInfo.Unit == "KB" ||
                                        propInfo.Unit == "Minutes" || propInfo.Unit == "MilliVolts")
                                        {
                                            // Place commas every 3 digits, 0 significant digits after decimal point.
                                            NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
                                            nfi.NumberDecimalDigits = 0;
                                            long lParam;
                                            if(Int64.TryParse(strInfo, out lParam))
                                            {
                                                strInfo = lParam.ToString("N",nfi);
                                            }
                                        }
                                    else
                                    {
                                        strInfo = ProcessXML.GetValueDescription(xmlProp, strInfo);
                                    }
                                }
                                // This runs for every branch, including after the size formatting.
                                // A unit attribute on a size property would therefore be appended
                                // after "GB" or "MB".
                                if (propInfo.Unit != null)
                                {
                                    strInfo = ProcessUnits(propInfo, strInfo);
                                }
                            }
                            catch { }
                        if (!string.IsNullOrEmpty(strInfo))
                        {
                            log.FieldValue(propInfo.Alias, strInfo);
                            rows++;
                        }
                    }
                    // A blank line is written for every instance that passed the filters, even
                    // when none of its properties produced a row.
                    log.WriteLine();
                }
                // rows counts written fields across all instances, so "None" means no field was
                // shown at all, not only that there were no instances.
                if (rows == 0)
                {
                    log.WriteLine("    None");
                    log.WriteLine();
                }
            }
            catch { }
        }
        /// <summary>
        /// Processes the units value to modify text for the returned value.
        /// </summary>
        /// <param name="propInfo">Property information.</param>
        /// <param name="value">The original value returned.</param>
        /// <returns>The modified value.</returns>
        private static string ProcessUnits(WMIProperty propInfo, string value)
        {
            // This expects a string starting yyyyMMdd, such as a WMI datetime. "20240315..."
            // becomes "03/15/2024". A shorter string throws, and the caller drops the property.
            if (propInfo.Unit == "Date")
            {
                value = string.Format("{0}/{1}/{2}",
                    value.Substring(4, 2), value.Substring(6, 2), value.Substring(0, 4));
                // The unit is cleared so the literal "Date" or "DateTime" is not appended as a
                // suffix. This changes the shared WMIProperty object.
                propInfo.Unit = null;
            }
            else if (propInfo.Unit == "DateTime")
            {
                // Adds the hour and minute from characters 8 to 11. For example,
                // "20240315134500..." becomes "03/15/2024 13:45".
                value = string.Format("{0}/{1}/{2} {3}:{4}",
                    value.Substring(4, 2), value.Substring(6, 2), value.Substring(0, 4),
                    value.Substring(8, 2), value.Substring(10, 2));
                propInfo.Unit = null;
            }
            if (propInfo.Unit != null)
            {
                value = value + ' ' + propInfo.Unit;
            }
            return value;
        }
        /// <summary>
        /// Determines if the key value should be processed.
        /// </summary>
        /// <param name="XMLValue">The value to compare.</param>
        /// <param name="Condition">The condition to evaluate.</param>
        /// <param name="WMIValue">The WMI key value to check.</param>
        private static bool IsValidKey(string XMLValue, string Condition, string WMIValue)
        {
            // For the numeric conditions, the XML value is the left operand. So "GE" means the
            // configured value is greater than or equal to the WMI value. Text that is not a
            // number throws, and this is caught by the outer handler in ProcessClass.
            if (WMIValue != null)
            {
                if (Condition == "EQ")
                {
                    if (int.Parse(XMLValue) == int.Parse(WMIValue))
                        return true;
                }
                else if (Condition == "GE")
                {
                    if (int.Parse(XMLValue) >= int.Parse(WMIValue))
                        return true;
                }
                else if (Condition == "GT")
                {
                    if (int.Parse(XMLValue) > int.Parse(WMIValue))
                        return true;
                }
                else if (Condition == "LT")
                {
                    if (int.Parse(XMLValue) < int.Parse(WMIValue))
                        return true;
                }
                else if (Condition == "LE")
                {
                    if (int.Parse(XMLValue) <= int.Parse(WMIValue))
                        return true;
                }
                else if (Condition == "NE")
                {
                    if (int.Parse(XMLValue) != int.Parse(WMIValue))
                        return true;
                }
                else if (Condition == "SEQ")
                {
                    if (XMLValue == WMIValue)
                        return true;
                }
                else if (Condition == "SNE")
                {
                    if (XMLValue != WMIValue)
                        return true;
                }
            }
            else
            {
                // A missing WMI value matches only the condition SEQ with the value "NULL". Every
                // other condition rejects the instance.
                if (Condition == "SEQ")
                {
                    if (XMLValue == "NULL")
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Converts a string of hex digits in ASCII format to a regular string by
        /// (1) combining the digits into bytes; (2) performing a type conversion,
        /// byte->char; (3) reversing the even and odd bytes.
        /// </summary>
        /// <param name="strASCII">ASCII numeric string</param>
        /// <returns>character string</returns>
        private static string ASCIItoString(string strASCII)
        {
            // Any character that is not a hex digit means the serial is already readable text, so
            // it is returned unchanged. An empty string passes through and produces an empty
            // result.
            foreach (char chr in strASCII)
            {
                if (!Uri.IsHexDigit(chr))
                {
                    return strASCII;
                }
            }
            string strDecoded = "";
            string strSwapped = "";
            // An odd trailing hex digit is ignored. If the decoded byte count is odd, the final
            // byte is also dropped by the swap loop.
            int nLen = strASCII.Length / 2;
            for (int i = 0; i < nLen; i++)
            {
                strDecoded += (char)int.Parse(strASCII.Substring(i * 2, 2),
                (NumberStyles.AllowTrailingWhite |
                NumberStyles.AllowHexSpecifier));
            }

            // Each pair of characters is swapped. For example, hex "3231" decodes to "21" and is
            // then shown as "12".
            for (int j = 0; j < strDecoded.Length - 1; j += 2)
            {
                strSwapped += strDecoded[j + 1];
                strSwapped += strDecoded[j];
            }

            return strSwapped.Trim();
        }
        /// <summary>
        /// Gets file version and company name of the referenced file.
        /// </summary>
        /// <param name="strPathName">Path reference</param>
        /// <param name="strProvider">Company name</param>
        /// <param name="strVersion">File version</param>
        /// <returns>True or false on completion success.</returns>
        public static bool GetFileVersionInfo(string strPathName, ref string strProvider, ref string strVersion)
        {
            try
            {
                // Any failure, such as a missing file or a bad path, returns false, and the caller
                // then leaves out the Provider and Version rows.
                System.Diagnostics.FileVersionInfo fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(strPathName);
                strVersion = fi.FileVersion;
                strProvider = fi.CompanyName;
            }
            catch { return false; }
            return true;
        }
		public static bool IsAtLeastWinVista()
		{   // It's too simple, but we are not sure whether XP is the only Windows to lesser version.
			// Windows versions with a major version of 6 or higher are treated as Vista or later.
			return Environment.OSVersion.Version.Major >= 6;
		}
    }
}
