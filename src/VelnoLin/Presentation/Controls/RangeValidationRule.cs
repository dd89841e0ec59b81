/*
 * Checks that text is a number between MinValue and MaxValue inclusive.
 */
using System.Globalization;
using System.Windows.Controls;

namespace VelnoLin.Presentation.Controls
{
    public class RangeValidationRule : ValidationRule
    {
        public string ErrorMessage { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
   
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Parses with the invariant culture and ignores cultureInfo; on failure val is 0.
            ValidationResult result = new ValidationResult(double.TryParse(
                                                                (string)value,
                                                                NumberStyles.Number,
                                                                CultureInfo.InvariantCulture,
                                                                out var val), null);
            // Unparsable text is range-checked as 0: with a range of 1 to 10, "abc" gets
            // ErrorMessage, but with 0 to 10 it fails with no message.
            if (val < MinValue || val > MaxValue)
            {
                result = new ValidationResult(false, ErrorMessage);
            }

            return result;
        }
    }
}
