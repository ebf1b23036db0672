using System;
using System.IO;
using System.Management;
using System.Text;
using System.Xml;
using ConfigInfo.Utils;
using Xunit;

// The WMI stand-in keeps one repository for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConfigInfo.Tests
{
    /// <summary>
    /// Test helpers: a summary written to a temporary file, XML elements, WMI instances, and a
    /// BIOS that answers the private WMI interface.
    /// </summary>
    static class Summary
    {
        public static string[] Write(Action<Output> write)
        {
            string path = Path.GetTempFileName();
            using (Output log = new Output(path))
            {
                write(log);
            }
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            return lines;
        }

        public static XmlNode Node(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        /// <summary>
        /// Puts an instance of the class; properties alternate name and value.
        /// </summary>
        public static void Put(ManagementClass wmiClass, params object[] properties)
        {
            ManagementObject instance = wmiClass.CreateInstance();
            for (int i = 0; i < properties.Length; i += 2)
            {
                instance[(string)properties[i]] = properties[i + 1];
            }
            instance.Put();
        }

        public static void Put(string className, params object[] properties)
        {
            Put(new ManagementClass(className), properties);
        }

        /// <summary>
        /// Plays the BIOS behind hpqBIntM: each call is logged as "method command type", and
        /// answered with the given return code and the data for its command and type.
        /// </summary>
        public static StringBuilder Bios(uint returnCode, Func<uint, uint, byte[]> data)
        {
            StringBuilder calls = new StringBuilder();
            Put("hpqBIntM", "InstanceName", "ACPI\\PNP0C14\\0_0");
            foreach (string methodName in new[] { "hpqBIOSInt0", "hpqBIOSInt4", "hpqBIOSInt128", "hpqBIOSInt1024", "hpqBIOSInt4096" })
            {
                WmiHost.SetMethod("hpqBIntM", methodName, delegate (ManagementObject target, ManagementBaseObject inParameters)
                {
                    ManagementBaseObject inData = (ManagementBaseObject)inParameters["InData"];
                    uint command = (uint)inData["Command"], type = (uint)inData["CommandType"];
                    Assert.Equal("SECU", Encoding.ASCII.GetString((byte[])inData["Sign"]));
                    calls.AppendFormat("{0} {1} {2};", methodName, command, type);

                    ManagementObject outData = new ManagementClass("hpqBDataOut").CreateInstance();
                    outData["Sign"] = Encoding.ASCII.GetBytes("PASS");
                    outData["rwReturnCode"] = returnCode;
                    outData["Data"] = data(command, type);
                    ManagementObject outParameters = new ManagementClass("__PARAMETERS").CreateInstance();
                    outParameters["OutData"] = outData;
                    return outParameters;
                }, "InData");
            }
            return calls;
        }
    }
}
