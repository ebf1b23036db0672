/*
 * Reads HP BIOS settings through WMI and returns them sorted by Path and then Name. GetList skips
 * entries whose DisplayInUI is "0", whose Name is in SkipSettings, or whose Path contains
 * "Security Level". Any exception is swallowed and the list gathered so far is returned, unsorted
 * if the failure came before the sort.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace ConfigInfo.WMI
{
    class PublicWMI
    {
        public PublicWMI() { }

        public class F10Setting : IComparable
        {
            public string Path;
            public string Name;
            public string Value;

            /// <summary>
            /// Orders first by Path and then by Name using string.CompareTo. A null or
            /// non-F10Setting argument fails the is test and throws ArgumentException.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj is F10Setting)
                {
                    F10Setting other = (F10Setting)obj;
                    int ipath = this.Path.CompareTo(other.Path);
                    if (ipath != 0)
                    {
                        return ipath;
                    }
                    return this.Name.CompareTo(other.Name);
                }
                else
                {
                    throw new ArgumentException("object is not a F10Setting");
                }
            }

            public static List<F10Setting> GetList(List<string> SkipSettings)
            {
                List<F10Setting> settings = new List<F10Setting>();
                // Both the space and the comma are trimmed from both ends, so " Enable," becomes
                // "Enable".
                string trimmerString = " ,";
                try
                {
                    ManagementObjectSearcher biosQuery = new ManagementObjectSearcher(@"\\.\root\hp\instrumentedbios", "SELECT * FROM HP_BIOSSetting");
                    foreach (ManagementObject biosObj in biosQuery.Get())
                    {
                        // SkipSettings.Contains is an exact, case-sensitive match on the whole
                        // name.
                        if ((biosObj["DisplayInUI"].ToString() != "0") &&
                            (!SkipSettings.Contains(biosObj["Name"].ToString())) &&
                            (!biosObj["Path"].ToString().Contains("Security Level")) 
                        )
                        {
                            F10Setting f10Setting = new F10Setting();
                            f10Setting.Name = biosObj["Name"].ToString();
                            f10Setting.Path = biosObj["Path"].ToString();

                            // Enumeration settings take CurrentValue untrimmed, and all other
                            // classes take Value with spaces and commas trimmed.
                            if (biosObj["__Class"].ToString() == "HPBIOS_BIOSEnumeration")
                            {
                                f10Setting.Value = biosObj["CurrentValue"].ToString();
                            }
                            else f10Setting.Value = biosObj["Value"].ToString().Trim(trimmerString.ToCharArray());
                            settings.Add(f10Setting);
                        }
                    }
                    // List.Sort uses CompareTo above, so equal Paths fall back to Name order.
                    settings.Sort();
                }
                catch { }
                return settings;
            }
        }
    }
}
