/*
 * Validates a viewset creation request with a Validator for its type. Any violation becomes a
 * thrown HTTP exception; a valid request returns normally.
 */
namespace Evvovik.Api.AppServices.V5 {
    using AppServicesTools.Validation;
    using Media;
    using Types.Media;

    /// <remarks>
    /// UPDATE ALWAYS IN Evvovik.Api.AppServices.V5!!!
    /// </remarks>
    static class ViewsetValidationExtensions {        
        public static void AssertIsValid(this ViewsetInstanceCreationInfo viewsetInstanceCreationInfo) {
            new Validator<ViewsetInstanceCreationInfo>()
                .Validate(viewsetInstanceCreationInfo)
                .ThrowHttpExceptionIfViolated();
        }
    }
}
