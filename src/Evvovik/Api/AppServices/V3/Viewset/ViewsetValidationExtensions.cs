/*
 * Runs the generic Validator on creation info and passes its result to
 * ThrowHttpExceptionIfViolated, so violations surface as HTTP exceptions.
 */
using Evvovik.Api.AppServices.V3.Types.Media;
using Evvovik.Api.AppServicesTools.Validation;

namespace Evvovik.Api.AppServices.V3.Viewset
{
    internal static class ViewsetValidationExtensions
    {
        public static void AssertIsValid(this ViewsetInstanceCreationInfo that)
        {
            new Validator<ViewsetInstanceCreationInfo>().Validate(that).ThrowHttpExceptionIfViolated();
        }
    }
}
