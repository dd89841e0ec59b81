/*
 * Holds the pass/fail outcome of a check with a message that is never null. The values are fixed
 * after construction, and the one-argument constructor supplies an empty message.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenValidation
{
    public class ValidationResult
    {
        public ValidationResult(bool isValid)
            : this(isValid, string.Empty)
        {
        }

        public ValidationResult(bool isValid, string validationMessage)
        {
            IsValid = isValid;
            ValidationMessage = validationMessage ?? string.Empty;
        }

        public bool IsValid { get; private set; }

        public string ValidationMessage { get; private set; }
    }
}
