/*
 * Checks an incoming device registration and throws through ThrowHttpExceptionIfViolated at the
 * first failing stage. Top-level fields are validated together first. Only if they pass are the
 * user-defined entries checked one by one, and each entry needs a Key that passes
 * NotNullOrWhitespace.
 */
using Evvovik.Api.AppServices.V5.Types.Device;
using Evvovik.Api.AppServicesTools.Framework;
using Evvovik.Api.AppServicesTools.Validation;

namespace Evvovik.Api.AppServices.V5.Device
{
    public static class DeviceRegistrationInfoExtensions
    {
        public static void AssertIsValid(this DeviceRegistrationInfo deviceRegistrationInfo)
        {
            // A fresh validator is built on every call, so the rules below are registered each
            // time before Validate runs.
            var registrationInfoValidator = new Validator<DeviceRegistrationInfo>();

        registrationInfoValidator.StringProp(registrationInfo => registrationInfo.Uid)
            .NotNullOrWhitespace()
            .IsCompatibleUriPart();

        registrationInfoValidator.StringProp(registrationInfo => registrationInfo.DisplayName)
            .NotNullOrWhitespace();

        registrationInfoValidator.StringProp(registrationInfo => registrationInfo.AcquisitionViewUrl)
            .IsValidAbsoluteUri();

        // The settings URL may be null, unlike the acquisition and status URLs, which must be
        // valid absolute URIs.
        registrationInfoValidator.StringProp(registrationInfo => registrationInfo.SettingsViewUrl)
            .IsNullOrValidAbsoluteUri();

        registrationInfoValidator.StringProp(registrationInfo => registrationInfo.DeviceStatusUrl)
            .IsValidAbsoluteUri();

        // Each array is limited to 1000000 elements; for DeviceImage that means 1000000 bytes.
        registrationInfoValidator.ArrayProp(registrationInfo => registrationInfo.DeviceImage)
            .ContainsAMaximumOf(1000000);

        registrationInfoValidator.ArrayProp(registrationInfo => registrationInfo.ExclusivelyBoundMachineNames)
            .ContainsAMaximumOf(1000000);

        registrationInfoValidator.ArrayProp(registrationInfo => registrationInfo.UserDefinedInformation)
            .ContainsAMaximumOf(1000000);

        registrationInfoValidator.Validate(deviceRegistrationInfo).ThrowHttpExceptionIfViolated();

            ValidateUserDefinedInformations(deviceRegistrationInfo.UserDefinedInformation);
        }

        private static void ValidateUserDefinedInformations(UserDefinedInformation[] userDefinedInformations)
        {
            var userDefinedInformationValidator = new Validator<UserDefinedInformation>();

            userDefinedInformationValidator.StringProp(userDefinedInformation => userDefinedInformation.Key)
                .NotNullOrWhitespace();

            // A null array is treated as empty, so a registration with no user-defined entries
            // passes. The loop throws at the first entry whose Key fails the check, and later
            // entries are not examined.
            foreach (var userDefinedInformation in userDefinedInformations ?? new UserDefinedInformation[0])
            {
                userDefinedInformationValidator.Validate(userDefinedInformation).ThrowHttpExceptionIfViolated();
            }
        }
    }
}
