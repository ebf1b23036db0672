/*
 * Decodes a hand-built 128-byte EDID block and compares each field EDIDInfo exposes. It then
 * checks that a zeroed block with an empty path gives an empty serial, date and model name.
 */
using System.Text;
using ConfigInfo.Utils;
using Xunit;

namespace ConfigInfo.Tests
{
    public class EDIDInfoTests
    {
        [Fact]
        public void BlockIsDecoded()
        {
            byte[] block = new byte[128];
            // The first eight bytes stay zero; these fifteen bytes fill offsets 8 to 22.
            new byte[] { 0x22, 0xF0, 0x34, 0x12, 42, 0, 0, 0, 12, 30, 1, 4, 0x80, 40, 30 }.CopyTo(block, 8);
            block[54] = 0x02;                                                     // detailed timing
            new byte[] { 0, 0, 0, 0xFF, 0 }.CopyTo(block, 72);                    // serial descriptor
            Encoding.ASCII.GetBytes("CN12345678\n  ").CopyTo(block, 77);
            new byte[] { 0, 0, 0, 0xFC, 0 }.CopyTo(block, 90);                    // name descriptor
            Encoding.ASCII.GetBytes("HP E24 G4\n   ").CopyTo(block, 95);
            EDIDInfo edid = new EDIDInfo(block, @"Monitor\HWP1234");

            Assert.Equal(new[] { "HWP", "1234", "00000042", "Week 12, 2020", "1.4", "HP E24 G4" },
                new[] { edid.ManufacturerID, edid.ProductID, edid.SerialNumber, edid.ManufactureDate, edid.Version, edid.ModelName });
            // Compared exactly, with no precision argument, so the size must come out as this very
            // double.
            Assert.Equal(19.68504, edid.DisplaySize);

            // No serial, no date, and no name descriptor.
            EDIDInfo blank = new EDIDInfo(new byte[128], "");
            Assert.Equal(new[] { "", "", "" }, new[] { blank.SerialNumber, blank.ManufactureDate, blank.ModelName });
        }
    }
}
