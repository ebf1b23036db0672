/*
 * Checks F10Setting.GetList over BIOS settings stored in the in-memory repository: which settings
 * it keeps, how it takes each value, and its order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using ConfigInfo.WMI;
using Xunit;

namespace ConfigInfo.Tests
{
    public class PublicWMITests
    {
        public PublicWMITests()
        {
            WmiHost.Clear();
        }

        [Fact]
        public void SettingsShownInUIAreListedSorted()
        {
            var skip = new List<string> { "Setup Password" };
            // With the repository empty, the list is empty rather than an error.
            Assert.Empty(PublicWMI.F10Setting.GetList(skip));

            var setting = new ManagementClass("HP_BIOSSetting");
            var enumeration = setting.Derive("HPBIOS_BIOSEnumeration");
            var text = setting.Derive("HPBIOS_BIOSString");
            // Derived classes list each instance under HP_BIOSSetting too, so one query there
            // finds both enumerations and strings.
            Summary.Put(enumeration, "Name", "Num Lock", "Path", @"\Advanced\Boot", "DisplayInUI", 1u, "CurrentValue", "Off", "Value", "On,*Off");
            Summary.Put(text, "Name", "Asset Tag", "Path", @"\Advanced\Boot", "DisplayInUI", 1u, "Value", " 12345, ");
            Summary.Put(enumeration, "Name", "Fan", "Path", @"\Advanced\Adv", "DisplayInUI", 1u, "CurrentValue", "Auto");
            Summary.Put(enumeration, "Name", "Hidden", "Path", @"\Advanced\Boot", "DisplayInUI", 0u, "CurrentValue", "On");
            Summary.Put(text, "Name", "Setup Password", "Path", @"\Security", "DisplayInUI", 1u, "Value", "");
            Summary.Put(enumeration, "Name", "Level", "Path", @"\Security\Security Level", "DisplayInUI", 1u, "CurrentValue", "Change");

            // Hidden is dropped for DisplayInUI 0 and Setup Password by the skip list; Level is
            // dropped too, though it is shown and not skipped. Rows sort by path, then name. An
            // enumeration gives CurrentValue, and the string's " 12345, " loses its spaces and
            // comma.
            Assert.Equal(new[] { @"\Advanced\Adv Fan=Auto", @"\Advanced\Boot Asset Tag=12345", @"\Advanced\Boot Num Lock=Off" },
                PublicWMI.F10Setting.GetList(skip).Select(s => s.Path + " " + s.Name + "=" + s.Value));
        }
    }
}
