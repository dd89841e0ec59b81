/*
 * Carries the outcome of converting a value: the converted value, whether the conversion
 * succeeded, and an optional message.
 */
namespace Evvovik.Api.AppServices.V5.Patients
{
    public class ConversionResult<T>
    {
        public ConversionResult(T value, bool succeeded = true, bool IsDefaultValue = false, string message = null)
        {
            Value = value;
            Succeeded = succeeded;
            Message = message;
        }

        public string Message { get; }

        public bool Succeeded { get; }

        public T Value { get; }
    }
}
