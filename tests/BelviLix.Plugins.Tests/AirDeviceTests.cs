/*
 * Checks how an AirDevice deserialized from the selector's XML reports its selected variant, its
 * product codes and a random user code.
 */
using System.Text.RegularExpressions;
using BelviLix.Plugins.Models;
using BelviLix.Plugins.Models.Ventilation;
using Xunit;

namespace BelviLix.Plugins.Tests
{
    public class AirDeviceTests
    {
        [Fact]
        public void SelectorXmlGivesTheSelectedVariantAndTheAllCodes()
        {
            AirDevice device = XmlSerializeUtils.DeserializeObject<AirDevice>(RevitInsertTests.DeviceXml("VX-100", "AirTerminal"));

            // DeviceXml marks the second variant Selected, so its zero-based index is 1 and its id
            // is V2. Of its two codes, the ALL-area one, VX-100-2, is returned, not the ROW code
            // R2.
            Assert.Equal(1, device.GetSelectedVariantIndex());
            Assert.Equal("V2", device.GetSelectedVariantId());
            Assert.Equal("VX-100", device.GetAirDeviceProductCodeAll());
            Assert.Equal("VX-100-2", device.GetSelectedVariantProductCodeAll());
            Assert.False(device.DatabaseExistent);
            Assert.Matches(new Regex("^AirD[0-9]{4}$"), device.CreateRandomUserCode("AirD"));
        }
    }
}
