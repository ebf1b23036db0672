using System.Collections.Generic;
using System.IO;
using ConfigInfo.Utils;
using Xunit;

namespace ConfigInfo.Tests
{
    public class OutputTests
    {
        [Fact]
        public void SummaryLinesAreAlignedAndUnderlined()
        {
            string path = Path.GetTempFileName();
            using (Output log = new Output(path))
            {
                log.Title("Log v1");
                log.Header("Win32_BIOS");
                log.FieldValue("OS", "Windows");
                log.Justify = 6;
                log.FieldValue("Wi-Fi", new List<string> { "On", "Enabled" });
            }

            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            Assert.Equal(new[] {
                "------", "Log v1", "------", "",
                "Win32_BIOS", "==========",
                new string(' ', 28) + "OS: Windows",
                " Wi-Fi: On",
                "        Enabled" }, lines);
        }
    }
}
