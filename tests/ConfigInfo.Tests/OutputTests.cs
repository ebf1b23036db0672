/*
 * Checks the exact lines Output writes for a title, a header and two field rows, one of them
 * holding a list.
 */
using System.Collections.Generic;
using Xunit;

namespace ConfigInfo.Tests
{
    public class OutputTests
    {
        [Fact]
        public void SummaryLinesAreAlignedAndUnderlined()
        {
            string[] lines = Summary.Write(log =>
            {
                log.Title("Log v1");
                log.Header("Win32_BIOS");
                log.FieldValue("OS", "Windows");
                // From here names pad to 6 instead of 30, and the list's second item is indented 6
                // + 2 = 8 spaces, under the first.
                log.Justify = 6;
                log.FieldValue("Wi-Fi", new List<string> { "On", "Enabled" });
            });

            Assert.Equal(new[] {
                "------", "Log v1", "------", "",
                "Win32_BIOS", "==========",
                new string(' ', 28) + "OS: Windows",
                " Wi-Fi: On",
                "        Enabled" }, lines);
        }
    }
}
