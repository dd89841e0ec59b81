/*
 * Validates an incoming device registration. Uid, DisplayName, AcquisitionViewUrl and
 * DeviceStatusUrl must not be blank, and Uid must also pass IsCompatibleUriPart. DeviceImage may
 * hold at most 1,000,000 elements. Any violation is raised as an HTTP exception.
 */
using Evvovik.Api.AppServices.V3.Types.Device;
using Evvovik.Api.AppServicesTools.Validation;

namespace Evvovik.Api.AppServices.V3.Device
{
    internal static class DeviceRegistrationInfoExtensions
    {
        public static void AssertIsValid(this DeviceRegistrationInfo that)
        {
            var validator = new Validator<DeviceRegistrationInfo>();
            validator.StringProp(i => i.Uid).NotNullOrWhitespace().IsCompatibleUriPart();
            validator.StringProp(i => i.DisplayName).NotNullOrWhitespace();
            validator.StringProp(i => i.AcquisitionViewUrl).NotNullOrWhitespace();
            validator.StringProp(i => i.DeviceStatusUrl).NotNullOrWhitespace();
            validator.ArrayProp(i => i.DeviceImage).ContainsAMaximumOf(1000000);

            validator.Validate(that).ThrowHttpExceptionIfViolated();
        }
    }
}
