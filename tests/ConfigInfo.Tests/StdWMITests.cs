/*
 * Runs StdWMI.ProcessClass on small class elements over instances in the in-memory WMI repository
 * and compares the lines written. The tests cover formatting by type, unit and property name, and
 * how key filters and null values pick or drop instances. They also cover what is written when no
 * row or no class name is found.
 */
using System;
using System.Management;
using ConfigInfo.WMI;
using Xunit;

namespace ConfigInfo.Tests
{
    public class StdWMITests
    {
        /// <summary>
        /// A new instance is made for each test, so each test starts with an empty repository.
        /// </summary>
        public StdWMITests()
        {
            WmiHost.Clear();
        }

        static string[] Process(string xml)
        {
            return Summary.Write(log => StdWMI.ProcessClass(Summary.Node(xml), log));
        }

        /// <summary>
        /// Every row right-aligns the name in 30 characters before ": ".
        /// </summary>
        static string Row(string name, string value)
        {
            return name.PadLeft(30) + ": " + value;
        }

        [Fact]
        public void SizesAreShownInGBOrMB()
        {
            // 8589934592 bytes is 8 × 1024³, shown as 8.00 GB; 536870912 is 512 × 1024², shown as
            // 512.00 MB.
            Summary.Put("Win32_DiskDrive", "Size", 8589934592UL);
            // The vertical resolution is set because a video controller without one writes no row.
            Summary.Put("Win32_VideoController", "CurrentVerticalResolution", 1080u, "AdapterRAM", 536870912u);

            // The alias, when given, is the header, underlined to its own length, and each
            // instance's rows end with an empty line.
            Assert.Equal(new[] { "Disk", "====", Row("Size", "8.00 GB"), "" },
                Process("<class alias='Disk' name='Win32_DiskDrive'><prop name='Size'/></class>"));
            Assert.Contains(Row("AdapterRAM", "512.00 MB"),
                Process("<class name='Win32_VideoController'><prop name='AdapterRAM'/></class>"));
        }

        [Fact]
        public void UnitsFormatDatesAndAddSuffixes()
        {
            Summary.Put("Win32_OperatingSystem", "InstallDate", "20240315134500.000000+060",
                "LastBootUpTime", "20241201081500.000000+060", "CurrentClockSpeed", 2400u);

            // Date drops the time and DateTime keeps hours and minutes, both as stored, with the
            // +060 offset not applied.
            Assert.Equal(new[] { "Win32_OperatingSystem", "=====================",
                    Row("Installed", "03/15/2024"), Row("LastBootUpTime", "12/01/2024 08:15"), Row("Clock", "2400 MHz"), "" },
                Process("<class name='Win32_OperatingSystem'><prop alias='Installed' name='InstallDate' unit='Date'/>" +
                        "<prop name='LastBootUpTime' unit='DateTime'/><prop alias='Clock' name='CurrentClockSpeed' unit='MHz'/></class>"));
        }

        [Fact]
        public void CountsGetThousandsSeparators()
        {
            Summary.Put("Win32_VideoController", "CurrentVerticalResolution", 1080u,
                "CurrentNumberOfColors", 4294967296UL, "MaxMemorySupported", 16777216u);

            // The vertical resolution is set but not listed, so it writes no row.
            Assert.Equal(new[] { "Win32_VideoController", "=====================",
                    Row("CurrentNumberOfColors", "4,294,967,296"), Row("MaxMemorySupported", "16,777,216 KB"), "" },
                Process("<class name='Win32_VideoController'><prop name='CurrentNumberOfColors'/>" +
                        "<prop name='MaxMemorySupported' unit='KB'/></class>"));
        }

        [Fact]
        public void RunTimeAbove10000IsUnavailable()
        {
            // Each instance writes its own group of rows ended by an empty line; 71582788 minutes
            // is above 10000, so it reads Unavailable.
            Summary.Put("Win32_Battery", "EstimatedRunTime", 71582788u);
            Summary.Put("Win32_Battery", "EstimatedRunTime", 95u);

            Assert.Equal(new[] { "Win32_Battery", "=============",
                    Row("EstimatedRunTime", "Unavailable"), "", Row("EstimatedRunTime", "95 Minutes"), "" },
                Process("<class name='Win32_Battery'><prop name='EstimatedRunTime' unit='Minutes'/></class>"));
        }

        [Fact]
        public void HexDiskSerialIsTurnedToText()
        {
            // "DWW-ACX1" in hex; each pair of characters is swapped back.
            Summary.Put("Win32_DiskDrive", "SerialNumber", "4457572D41435831");

            // The pairs DW, W-, AC and X1, each swapped, give WD, -W, CA and 1X.
            Assert.Contains(Row("SerialNumber", "WD-WCA1X"),
                Process("<class name='Win32_DiskDrive'><prop name='SerialNumber'/></class>"));
        }

        [Fact]
        public void DriverPathGetsProviderAndVersion()
        {
            // The path names the ConfigInfo assembly itself, a real file, so the expected provider
            // and version are the ones that assembly carries; the row shows the path without its
            // \??\ prefix.
            string path = typeof(StdWMI).Assembly.Location;
            Summary.Put("Win32_SystemDriver", "PathName", @"\??\" + path);

            string[] lines = Process("<class name='Win32_SystemDriver'><prop alias='Driver' name='PathName'/></class>");
            // Offset 2 skips the header and its underline; the Driver row is followed by Provider
            // and Version rows.
            Assert.Equal(new[] { Row("Driver", path), Row("Provider", "ConfigInfo"), Row("Version", "1.0.0.0") },
                new ArraySegment<string>(lines, 2, 3));
        }

        [Fact]
        public void ArraysAreJoinedAndValuesDescribed()
        {
            Summary.Put("Win32_BIOS", "BIOSVersion", new[] { "HPQOEM - 1", "F.20" }, "Status", "OK", "SoftwareElementState", (ushort)3);

            // Each array element is followed by a space, leaving one at the end; the ushort 3 is
            // shown through the data element whose value matches it.
            Assert.Equal(new[] { "Win32_BIOS", "==========",
                    Row("BIOSVersion", "HPQOEM - 1 F.20 "), Row("Status", "OK"), Row("SoftwareElementState", "Running"), "" },
                Process("<class name='Win32_BIOS'><prop name='BIOSVersion'/><prop name='Status'/>" +
                        "<prop name='SoftwareElementState'><data value='2' description='Executable'/>" +
                        "<data value='3' description='Running'/></prop></class>"));
        }

        [Fact]
        public void KeyFiltersSelectInstances()
        {
            Summary.Put("Win32_LogicalDisk", "DeviceID", "C:", "DriveType", 3u, "VolumeName", "OS");
            Summary.Put("Win32_LogicalDisk", "DeviceID", "D:", "DriveType", 5u, "VolumeName", null);

            Assert.Equal(new[] { "Win32_LogicalDisk", "=================", Row("DeviceID", "C:"), "" },
                Process("<class name='Win32_LogicalDisk' key='DriveType' cond='EQ' value='3'><prop name='DeviceID'/></class>"));
            // SEQ compares DeviceID as text.
            Assert.Equal(new[] { "Win32_LogicalDisk", "=================", Row("DeviceID", "D:"), "" },
                Process("<class name='Win32_LogicalDisk' key='DeviceID' cond='SEQ' value='D:'><prop name='DeviceID'/></class>"));
            // The value NULL in an SEQ filter matches a property that is null.
            Assert.Equal(new[] { "Win32_LogicalDisk", "=================", Row("DeviceID", "D:"), "" },
                Process("<class name='Win32_LogicalDisk' key='VolumeName' cond='SEQ' value='NULL'><prop name='DeviceID'/></class>"));
        }

        [Fact]
        public void VideoControllerWithoutVerticalResolutionIsLeftOut()
        {
            Summary.Put("Win32_VideoController", "Name", "Remote Display", "CurrentVerticalResolution", null);
            Summary.Put("Win32_VideoController", "Name", "Intel HD", "CurrentVerticalResolution", 1080u);

            // Remote Display, whose vertical resolution is null, writes no rows at all.
            Assert.Equal(new[] { "Win32_VideoController", "=====================", Row("Name", "Intel HD"), "" },
                Process("<class name='Win32_VideoController'><prop name='Name'/></class>"));
        }

        [Fact]
        public void NoneWhenNoRowIsWritten()
        {
            // Name is null and MaxClockSpeed is never set, so reading it throws NotFound in this
            // repository. With no row written, the class gets an empty line, an indented None and
            // another empty line.
            Summary.Put("Win32_Processor", "Name", null);

            Assert.Equal(new[] { "Win32_Processor", "===============", "", "    None", "" },
                Process("<class name='Win32_Processor'><prop name='Name'/><prop name='MaxClockSpeed'/></class>"));
        }

        [Fact]
        public void ClassWithoutNameIsReported()
        {
            // Without a name, the alias header is followed only by the error line, with no
            // trailing empty line.
            Assert.Equal(new[] { "CPU", "===", "Class name missing" }, Process("<class alias='CPU'><prop name='Name'/></class>"));
        }
    }
}
