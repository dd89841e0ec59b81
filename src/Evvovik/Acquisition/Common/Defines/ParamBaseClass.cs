/*
 * Holds one measured quality parameter: a reference, percentage tolerances below and above it, a
 * rounding precision, and an optional measured value with its pass flag. Setting Value rounds it
 * and recomputes Passed through ValueAccepted, so Passed reflects the limits in force when Value
 * was last set. Changing Reference, the tolerances or Precision afterwards does not re-evaluate
 * Passed. The ShouldSerialize methods leave Value and Passed out of the XML while they are null.
 */
using System;
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    [Serializable]
    public class ParamBaseClass
    {
        private double? _value;

        [XmlElement(ElementName = "Reference")]
        public double Reference { get; set; }

        public int Precision { get; set; }

        [XmlElement(ElementName = "LowerTolerance")]
        public double LowerTolerance { get; set; }

        [XmlElement(ElementName = "UpperTolerance")]
        public double UpperTolerance { get; set; }

        [XmlElement(ElementName = "Value")]
        public double? Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (value.HasValue)
                {
                    // Math.Round throws ArgumentOutOfRangeException when Precision is outside 0 to
                    // 15, so Precision must hold a valid count before a value is assigned.
                    _value = Math.Round(value.Value, Precision, MidpointRounding.AwayFromZero);
                    Passed = ValueAccepted(_value.Value);
                }
                else 
                {
                    _value = null;
                    Passed = null;
                }               
            }
        }

        public bool ShouldSerializeValue()
        {
            return _value != null;
        }

        [XmlElement(ElementName = "Passed")]
        public bool? Passed { get; set; }

        public bool ShouldSerializePassed()
        {
            return Passed != null;
        }

        public ParamBaseClass()
        {
            // With infinite reference and tolerances, the lower bound works out to minus infinity
            // and the upper bound to plus infinity. Any finite value is therefore accepted until
            // real limits are set.
            Reference = double.PositiveInfinity;
            LowerTolerance = double.PositiveInfinity;
            UpperTolerance = double.PositiveInfinity;
            _value = null;
            Passed = null;
            Precision = 2;
        }

        public ParamBaseClass(double reference, double lowerTolerance, double upperTolerance, double? value = null, int precision = 2)
        {
            Reference = reference;
            LowerTolerance = lowerTolerance;
            UpperTolerance = upperTolerance;
            // Unlike the Value setter, this stores the value unrounded; only the Passed check
            // rounds it.
            _value = value;
            Precision = precision;

            if (_value != null)
            {
                Passed = ValueAccepted(_value.Value);
            }
            else 
            {
                Passed = null;
            }
        }

        public bool ValueAccepted(double value)
        {
            // Both bounds and the value are rounded to Precision before the comparison. Example:
            // reference 100, lower 10, upper 5 and precision 2 give the range 90 to 105, and
            // 104.996 rounds to 105.00 and passes.
            return Math.Round(Reference * (1 - LowerTolerance / 100), Precision, MidpointRounding.AwayFromZero) <= Math.Round(value, Precision, MidpointRounding.AwayFromZero) 
                && Math.Round(value, Precision, MidpointRounding.AwayFromZero) <= Math.Round(Reference * (1 + UpperTolerance / 100), Precision, MidpointRounding.AwayFromZero);
        }

        public string PrettyPrintAcceptance(double value)
        {
            if (ValueAccepted(value))
            {
                return string.Format("value {0} accepted (reference: {1}, allowed range: [{2} .. {3}]",
                    Math.Round(value, Precision, MidpointRounding.AwayFromZero),
                    Math.Round(Reference, Precision, MidpointRounding.AwayFromZero),
                    Math.Round(Reference * (1 - LowerTolerance / 100), Precision, MidpointRounding.AwayFromZero),
                    Math.Round(Reference * (1 + UpperTolerance / 100), Precision, MidpointRounding.AwayFromZero));
            }
            else
            {
                return string.Format("value {0} rejected (reference: {1}, allowed range: [{2} .. {3}]",
                    Math.Round(value, Precision, MidpointRounding.AwayFromZero),
                    Math.Round(Reference, Precision, MidpointRounding.AwayFromZero),
                    Math.Round(Reference * (1 - LowerTolerance / 100), Precision, MidpointRounding.AwayFromZero),
                    Math.Round(Reference * (1 + UpperTolerance / 100), Precision, MidpointRounding.AwayFromZero));
            }
        }

        public override string ToString()
        {
            try
            {
                // These are the same bounds as in ValueAccepted, written as the reference plus or
                // minus a percentage; a null Value or Passed prints as empty text.
                double dMax = Math.Round((Reference + Reference * UpperTolerance / 100), Precision, MidpointRounding.AwayFromZero);
                double dMin = Math.Round((Reference - Reference * LowerTolerance / 100), Precision, MidpointRounding.AwayFromZero);
                return String.Format("Value: {0:0.00}\r\nTolerance: {1:0.00} - {2:0.00}\r\nPassed: {3}\r\n", Value, dMin, dMax, Passed);
            }
            catch (ArgumentException ex)
            {
                // Reached when Math.Round rejects Precision. ArgumentOutOfRangeException derives
                // from ArgumentException, so the dump still returns text that shows the precision
                // in use.
                return String.Format("Value: {0:0.00}\r\nPrecision={1}\r\nArgumentException=\"{2}\"", Value, Precision, ex.Message);
            }
        }
    }
}
