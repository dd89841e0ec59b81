using System;
using Evvovik.Api.Common.V1.Device;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The acquisition type that the V1 plug-in host hands to a device plug-in, read from a classic take type (region
    /// and type) as the device registrar reads it.
    /// </summary>
    public class CommonInternalTests
    {
        [Theory]
        [InlineData("45XI", PrimaryAcquisitionType.XRay, SecondaryAcquisitionType.Intraoral)]
        [InlineData("X", PrimaryAcquisitionType.XRay, SecondaryAcquisitionType.Anything)]
        [InlineData("11VI", PrimaryAcquisitionType.Other, SecondaryAcquisitionType.Other)]
        [InlineData(null, PrimaryAcquisitionType.Empty, SecondaryAcquisitionType.Empty)]
        public void AClassicTakeTypeNamesTheKindAndTheXRaySubtype(string classicTakeType, PrimaryAcquisitionType primary, SecondaryAcquisitionType secondary)
        {
            var type = typeof(IAcquisitionType).Assembly.GetType("Evvovik.Api.Common.V1.Internal.Device.AcquisitionType", true);
            var acquisitionType = (IAcquisitionType) Activator.CreateInstance(type, classicTakeType);

            Assert.Equal(primary, acquisitionType.PrimaryAcquisitionType);
            Assert.Equal(secondary, acquisitionType.SecondaryAcquisitionType);
        }
    }
}
