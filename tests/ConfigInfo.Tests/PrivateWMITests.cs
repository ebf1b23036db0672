/*
 * Runs PrivateWMI and PrivateWMICmds against a BIOS played by Summary.Bios, which logs each call
 * as method, command and type. The tests check how XmlExecuteMethod turns string arguments into
 * one call and a value, and that bad arguments or failures give false. They also cover how error
 * codes are named and how display, warranty and wireless answers come out.
 */
using System.Management;
using ConfigInfo.WMI;
using Xunit;

namespace ConfigInfo.Tests
{
    public class PrivateWMITests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts from an empty repository.
        /// </summary>
        public PrivateWMITests()
        {
            WmiHost.Clear();
        }

        [Fact]
        public void ValueIsReadAtOffsetUnderMaskAndShiftedDown()
        {
            var calls = Summary.Bios(0, (command, type) => new byte[] { 0, 0, 0x25, 0 });
            uint result = 0;

            // As the log shows, the arguments go out as command 1 and type 5 through hpqBIOSInt4.
            // Byte 2 of the answer, 0x25, masked with 48 (0x30) gives 0x20, and shifting that down
            // past the mask's four low zero bits gives 2.
            Assert.True(PrivateWMI.XmlExecuteMethod("1", "5", "4", "2", "48", ref result));
            Assert.Equal(2u, result);
            Assert.Equal("hpqBIOSInt4 1 5;", calls.ToString());
        }

        [Fact]
        public void RejectedArgumentsCallNothing()
        {
            var calls = Summary.Bios(0, (command, type) => new byte[4]);
            uint result = 0;

            // A non-numeric type, an offset of 4 in a 4-byte answer, and command 131072 are each
            // refused before any BIOS call.
            Assert.False(PrivateWMI.XmlExecuteMethod("1", "five", "4", "0", "1", ref result));
            Assert.False(PrivateWMI.XmlExecuteMethod("1", "5", "4", "4", "1", ref result));
            Assert.False(PrivateWMI.XmlExecuteMethod("131072", "1", "4", "0", "1", ref result));
            Assert.Equal("", calls.ToString());
        }

        [Fact]
        public void FailedCallsGiveFalse()
        {
            Summary.Bios(4, (command, type) => new byte[4]);
            uint result = 0;
            Assert.False(PrivateWMI.XmlExecuteMethod("1", "5", "4", "0", "1", ref result));

            WmiHost.Clear();
            // With no hpqBIntM instance or method, the call fails inside WMI, and XmlExecuteMethod
            // still answers false rather than throwing.
            Assert.False(PrivateWMI.XmlExecuteMethod("1", "5", "4", "0", "1", ref result));
        }
    }

    public class ErrorCodeTests
    {
        [Fact]
        public void CodesOutsideTheTableAreInvalid()
        {
            Assert.Equal("21h: Invalid theft recovery key", PrivateWMI.GetErrorCode(0x21));
            // Codes without an entry, whether small like 0x34 or large like 0x10001, get the same
            // text.
            Assert.Equal("Invalid Private WMI error code", PrivateWMI.GetErrorCode(0x34));
            Assert.Equal("Invalid Private WMI error code", PrivateWMI.GetErrorCode(0x10001));
        }
    }

    public class PrivateWMICmdsTests
    {
        public PrivateWMICmdsTests()
        {
            WmiHost.Clear();
        }

        [Fact]
        public void DisplayDevicesAreDecoded()
        {
            Summary.Bios(0, (command, type) => new byte[] { 0x11, 7, 0x3, 0 });
            string state, version, product, buttons;

            Assert.True(PrivateWMICmds.GetDisplayDevices(out state, out version, out product, out buttons));
            Assert.Equal(new[] { "LCD HDMI", "7", "Commercial", "Supported" }, new[] { state, version, product, buttons });
        }

        [Theory]
        [InlineData("20100315", true, "03/15/2010")]
        [InlineData("100315", true, "03/15/10")]
        [InlineData("", true, "Not Set")]
        [InlineData("2010AB", false, "Invalid")]
        public void WarrantyDateIsRead(string stored, bool read, string expected)
        {
            byte[] data = new byte[128];
            // The text is copied to the front of a zeroed 128-byte answer; the rest stays zero.
            System.Text.Encoding.ASCII.GetBytes(stored).CopyTo(data, 0);
            var calls = Summary.Bios(0, (command, type) => data);
            string date;

            // Eight digits give a four-digit year and six give two, both as month/day/year. A
            // non-digit gives false and Invalid, while no text at all still reads as true with Not
            // Set.
            Assert.Equal(read, PrivateWMICmds.GetWarrantyDate(out date));
            Assert.Equal(expected, date);
            Assert.Equal("hpqBIOSInt128 1 16;", calls.ToString());
        }

        [Fact]
        public void WirelessDevicesFromBios2009Layout()
        {
            // WLAN present (bit 0) and on (bit 8), Bluetooth present (bit 1) and off, no WWAN.
            Summary.Bios(0, (command, type) => type == 5 ? new byte[] { 0x03, 0x01, 0, 0 } : new byte[128]);

            // Only type 5 gets the 4-byte device answer; every other type is answered with 128
            // zero bytes, and Summary.Bios must be in place before these are read.
            var wlan = new PrivateWMICmds.WirelessDevice(PrivateWMICmds.WirelessType.WLAN);
            var bluetooth = new PrivateWMICmds.WirelessDevice(PrivateWMICmds.WirelessType.Bluetooth);
            Assert.True(wlan.Present && wlan.Enabled);
            Assert.True(bluetooth.Present && !bluetooth.Enabled);
            Assert.False(new PrivateWMICmds.WirelessDevice(PrivateWMICmds.WirelessType.WWAN).Present);
            Assert.False(new PrivateWMICmds.WirelessDevice(PrivateWMICmds.WirelessType.GPS).Present);
        }
    }
}
