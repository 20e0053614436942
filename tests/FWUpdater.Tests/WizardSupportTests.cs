/*
 * Checks that the embedded string resources load and that PowerShellUtil returns null when
 * PowerShell cannot run.
 */
using System.Linq;
using System.Reflection;
using Xunit;

namespace FWUpdater.Tests
{
    public class WizardSupportTests
    {
        [Fact]
        public void EveryWizardStringResolvesFromTheEmbeddedResources()
        {
            PropertyInfo[] strings = typeof(Properties.Resources)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string))
                .ToArray();

            // The count must change whenever a string resource is added or removed; non-string
            // properties are filtered out above.
            Assert.Equal(25, strings.Length);
            // GetValue(null) reads the static property, and the property name serves as the
            // failure message for whichever resource is empty.
            Assert.All(strings, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
            Assert.Equal("Firmware Update Wizard", Properties.Resources.SID_UP_APPLICATION_TITLE);
        }

        [Fact]
        public void PowerShellThatCannotRunGivesNull()
        {
            // Windows PowerShell does not exist here; GetDevInfo then finds no device.
            Assert.Null(PowerShellUtil.ExecPowerShell("Get-WmiObject Win32_PnPEntity"));
        }
    }
}
