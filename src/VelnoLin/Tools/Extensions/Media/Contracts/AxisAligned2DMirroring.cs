using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// Describes 2D axis-aligned mirroring of an image.
    /// </summary>
    public struct AxisAligned2DMirroring
        : IComparable, IComparable<AxisAligned2DMirroring>, IEquatable<AxisAligned2DMirroring>, IXmlSerializable
    {
        /// <summary>
        /// No mirroring.
        /// </summary>
        public static readonly AxisAligned2DMirroring None;
        /// <summary>
        /// Horizontal mirroring.
        /// </summary>
        public static readonly AxisAligned2DMirroring Horizontal;
        /// <summary>
        /// Vertical mirroring.
        /// </summary>
        public static readonly AxisAligned2DMirroring Vertical;
        /// <summary>
        /// vertical and horizontal mirroring.
        /// </summary>
        public static readonly AxisAligned2DMirroring All;

#pragma warning disable 1591
        const string ExceptionMessageTemplate = "The value {0} is not a valid value of type {1}.";
#pragma warning restore 1591

        /// <summary>
        /// Runs once before first use and fills the four named values. A default-initialised
        /// instance has a field value of 0 and therefore compares equal to None.
        /// </summary>
        static AxisAligned2DMirroring()
        {
            None = new AxisAligned2DMirroring(Value.None);
            Horizontal = new AxisAligned2DMirroring(Value.Horizontal);
            Vertical = new AxisAligned2DMirroring(Value.Vertical);
            All = new AxisAligned2DMirroring(Value.All);
        }

        #region Instance implementation

        /// <summary>
        /// Each bit stands for one axis: 1 is horizontal, 2 is vertical, and All is 3. All parsing
        /// and numeric conversion keep values within 0..3, so every instance matches one of the
        /// four names.
        /// </summary>
        [Flags]
        private enum Value : byte
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            All = Horizontal | Vertical,
        }

        /// <summary>
        /// This is not readonly because ReadXml overwrites it in place after the serializer has
        /// created a default instance.
        /// </summary>
        private Value _value;

        private AxisAligned2DMirroring(Value value)
        {
            _value = value;
        }

        /// <summary>
        /// Equality of two instances of <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="mirroringA">first instance.</param>
        /// <param name="mirroringB">second instance.</param>
        /// <returns><c>true</c> if two instances are equal, otherwise <c>false</c>.</returns>
        public static bool operator ==(AxisAligned2DMirroring mirroringA, AxisAligned2DMirroring mirroringB)
        {
            return mirroringA.Equals(mirroringB);
        }

        /// <summary>
        /// Different of two instances of <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="mirroringA">first instance.</param>
        /// <param name="mirroringB">second instance.</param>
        /// <returns><c>true</c> if two instances are different, otherwise <c>false</c>.</returns>
        public static bool operator !=(AxisAligned2DMirroring mirroringA, AxisAligned2DMirroring mirroringB)
        {
            return !mirroringA.Equals(mirroringB);
        }

        /// <summary>
        /// Concatenates two instances of <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="mirroringA">first instance.</param>
        /// <param name="mirroringB">second instance.</param>
        /// <returns>Alternative representation of rotation.</returns>
        public static AxisAligned2DMirroring operator ^(AxisAligned2DMirroring mirroringA, AxisAligned2DMirroring mirroringB)
        {
            // XOR makes a flip cancel when it is applied twice. For example, Horizontal (1) ^ All
            // (3) gives 2, which is Vertical. Two operands in 0..3 always give a result in 0..3.
            return new AxisAligned2DMirroring(mirroringA._value ^ mirroringB._value);
        }

        /// <summary>
        /// Mirrors a rotation.
        /// </summary>
        /// <param name="mirroring">instance.</param>
        /// <returns>Mirrored rotation.</returns>
        public static AxisAligned2DMirroring operator ~(AxisAligned2DMirroring mirroring)
        {
                var verticalMirroring = mirroring._value;

            // Horizontal and Vertical are swapped. None and All have both bits equal, so they map
            // to themselves.
            switch (verticalMirroring)
            {
                case Value.None: return None;
                case Value.Horizontal: return Vertical;
                case Value.Vertical: return Horizontal;
                case Value.All: return All;
                // This branch is reached only if the field holds a value outside the four names.
                // None of the shown construction paths produce such a value.
                default: throw new ArgumentOutOfRangeException(string.Format(ExceptionMessageTemplate, mirroring, typeof(AxisAligned2DMirroring)));
            }
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="byte"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator byte(AxisAligned2DMirroring value)
        {
            // The result is always 0..3. The other widening conversions below return the same
            // number.
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="sbyte"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator sbyte(AxisAligned2DMirroring value)
        {
            return (sbyte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="ushort"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator ushort(AxisAligned2DMirroring value)
        {
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="short"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator short(AxisAligned2DMirroring value)
        {
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="uint"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator uint(AxisAligned2DMirroring value)
        {
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="int"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator int(AxisAligned2DMirroring value)
        {
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="ulong"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator ulong(AxisAligned2DMirroring value)
        {
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="long"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator long(AxisAligned2DMirroring value)
        {
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="float"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator float(AxisAligned2DMirroring value)
        {
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="double"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator double(AxisAligned2DMirroring value)
        {
            return (byte) value._value;
        }

        /// <summary>
        /// Mapping from <see cref="AxisAligned2DMirroring"/> to <see cref="decimal"/>.
        /// </summary>
        /// <param name="value">Instance.</param>
        /// <returns>The value of the rotation represented as a primitive value.</returns>
        public static implicit operator decimal(AxisAligned2DMirroring value)
        {
            // The underlying byte is at most 3, so this checked cast never throws.
            return checked((byte) value._value);
        }

        /// <summary>
        /// Mapping from <see cref="byte"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="byte"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(byte value)
        {
            // Only the low two bits are kept. For example, 6 (binary 110) gives Vertical and 255
            // gives All.
            return MapUsingUnsignedLong((ulong) (value & 3));
        }

        /// <summary>
        /// Mapping from <see cref="sbyte"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="sbyte"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(sbyte value)
        {
            // A negative input is forced to 0 before masking. So -1 gives None, even though its
            // low bits are 11.
            long prepValue = value;
            if (value < 0) prepValue = 0;
            return MapUsingUnsignedLong((ulong)(prepValue & 3));
        }

        /// <summary>
        /// Mapping from <see cref="ushort"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="ushort"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(ushort value)
        {
            return MapUsingUnsignedLong((ulong) (value & 3));
        }

        /// <summary>
        /// Mapping from <see cref="short"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="short"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(short value)
        {
            long prepValue = value;
            if (value < 0) prepValue = 0;
            return MapUsingUnsignedLong((ulong) (prepValue & 3));
        }

        /// <summary>
        /// Mapping from <see cref="uint"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="uint"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(uint value)
        {
            return MapUsingUnsignedLong((ulong) (value & 3));
        }

        /// <summary>
        /// Mapping from <see cref="int"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="int"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(int value)
        {
            long prepValue = value;
            if (value < 0) prepValue = 0;
            return MapUsingUnsignedLong((ulong) (prepValue & 3));
        }

        /// <summary>
        /// Mapping from <see cref="ulong"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="ulong"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(ulong value)
        {
            return MapUsingUnsignedLong((ulong) (value & 3));
        }

        /// <summary>
        /// Mapping from <see cref="long"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="long"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(long value)
        {
            long prepValue = value;
            if (value < 0) prepValue = 0;
            return MapUsingUnsignedLong((ulong) (prepValue & 3));
        }

        /// <summary>
        /// Mapping from <see cref="float"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="float"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(float value)
        {
            // Any fraction is truncated, so 2.9 gives Vertical. After the byte cast only the low
            // two bits count, so 5.0 gives Horizontal. A negative input always ends as None.
            ulong prepValue = (ulong)value;
            if (value < 0) prepValue = 0;
            return MapUsingUnsignedLong((ulong)((byte)(prepValue) & 3));
        }

        /// <summary>
        /// Mapping from <see cref="double"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="double"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(double value)
        {
            ulong prepValue = (ulong)value;
            if (value < 0) prepValue = 0;
            return MapUsingUnsignedLong((ulong)((byte)(prepValue) & 3));
        }

        /// <summary>
        /// Mapping from <see cref="decimal"/> to <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="value"><see cref="decimal"/> value.</param>
        /// <returns>A new instance of <see cref="AxisAligned2DMirroring"/> having value.</returns>
        public static explicit operator AxisAligned2DMirroring(decimal value)
        {
            // The sign is tested before the cast because converting a negative decimal to ulong
            // throws OverflowException. A value above ulong.MaxValue still throws here. Any
            // fraction is truncated.
            ulong prepValue = 0;
            if (value >= decimal.Zero) prepValue = (ulong)value;
            return MapUsingUnsignedLong((ulong)((byte)(prepValue) & 3));
        }

        /// <summary>
        /// Concatenates two instances of <see cref="AxisAligned2DMirroring"/>.
        /// </summary>
        /// <param name="mirroringA">first instance.</param>
        /// <param name="mirroringB">second instance.</param>
        /// <returns>Alternative representation of rotation.</returns>
        public static AxisAligned2DMirroring Concatenate(AxisAligned2DMirroring mirroringA, AxisAligned2DMirroring mirroringB)
        {
            // This gives the same result as the ^ operator. The order of the operands does not
            // matter.
            return mirroringA ^ mirroringB;
        }

        /// <summary>
        /// Mirrors a rotation.
        /// </summary>
        /// <param name="mirroring">instance.</param>
        /// <returns>Mirrored rotation.</returns>
        public static AxisAligned2DMirroring Rotate(AxisAligned2DMirroring mirroring)
        {
            // This gives the same result as the ~ operator and swaps the horizontal and vertical
            // bits.
            return ~mirroring;
        }

        /// <summary>
        /// Converts the string returned by <see cref="ToString"/> to an equivalent <see cref="AxisAligned2DMirroring"/> object.
        /// </summary>
        /// <param name="value">The string representing the number to convert.</param>
        /// <returns>A new value constructed from <paramref name="value"/>.</returns>
        /// <exception cref="FormatException">Result of parsing <paramref name="value"/> is not a valid instance of <see cref="AxisAligned2DMirroring"/> or <paramref name="value"/> is not a valid representation of a number in a valid style.</exception>
        public static AxisAligned2DMirroring Parse(string value)
        {
            // With a null provider, byte.Parse uses the current culture.
            return Parse(value, NumberStyles.Integer, null);
        }

        /// <summary>
        /// Converts the string returned by <see cref="ToString"/> to an equivalent <see cref="AxisAligned2DMirroring"/> object.
        /// </summary>
        /// <param name="value">The string representing the number to convert.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information about <paramref name="value"/> for value.</param>
        /// <returns>A new value constructed from <paramref name="value"/>.</returns>
        /// <exception cref="FormatException">Result of parsing <paramref name="value"/> is not a valid instance of <see cref="AxisAligned2DMirroring"/> or <paramref name="value"/> is not a valid representation of a number in a valid style.</exception>
        public static AxisAligned2DMirroring Parse(string value, IFormatProvider provider)
        {
            return Parse(value, NumberStyles.Integer, provider);
        }

        /// <summary>
        /// Converts the string returned by <see cref="ToString"/> to an equivalent <see cref="AxisAligned2DMirroring"/> object.
        /// </summary>
        /// <param name="value">The string representing the number to convert.</param>
        /// <param name="style">A bitwise combination of enumeration values that indicates the permitted format of <paramref name="value"/>. Typically it will be <see cref="NumberStyles.Integer"/>.</param>
        /// <returns>A new value constructed from <paramref name="value"/>.</returns>
        /// <exception cref="FormatException">Result of parsing <paramref name="value"/> is not a valid instance of <see cref="AxisAligned2DMirroring"/> or <paramref name="value"/> is not a valid representation of a number in a valid style.</exception>
        public static AxisAligned2DMirroring Parse(string value, NumberStyles style)
        {
            return Parse(value, style, null);
        }

        /// <summary>
        /// Converts the string returned by <see cref="ToString"/> to an equivalent <see cref="AxisAligned2DMirroring"/> object.
        /// </summary>
        /// <param name="value">The string representing the number to convert.</param>
        /// <param name="style">A bitwise combination of enumeration values that indicates the permitted format of <paramref name="value"/>. Typically it will be <see cref="NumberStyles.Integer"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information about value.</param>
        /// <returns>A new value constructed from <paramref name="value"/>.</returns>
        /// <exception cref="FormatException">Result of parsing <paramref name="value"/> is not a valid instance of <see cref="AxisAligned2DMirroring"/> or <paramref name="value"/> is not a valid representation of a number in a valid style.</exception>
        public static AxisAligned2DMirroring Parse(string value, NumberStyles style, IFormatProvider provider)
        {
            byte result;

            try
            {
                // Only the numeric form (0..3) is accepted here, not the names that ToString
                // writes. A null or malformed string lets byte.Parse's own exception pass through.
                result = byte.Parse(value, style, provider);
            }
            catch (OverflowException)
            {
                // Numbers outside the byte range are reported with the same message as 4..255.
                // This keeps one exception type for every out-of-range number.
                throw new OverflowException(value + " represents a number that is not a mirroring value.");
            }

            // Values from 4 to 255 parse as a byte but raise OverflowException rather than
            // FormatException.
            if (result > 3) throw new OverflowException(value + " represents a number that is not a mirroring value.");

            return (AxisAligned2DMirroring) result;
        }

        /// <summary>
        /// Converts the string returned by <see cref="ToString"/> to an equivalent <see cref="AxisAligned2DMirroring"/> object.
        /// </summary>
        /// <param name="value">The string representing the number to convert.</param>
        /// <param name="result">A new value constructed from <paramref name="value"/>, if method returned <c>true</c>, otherwise <see cref="None"/>.</param>
        /// <returns><c>true</c> if <paramref name="value"/> was converted successfully; otherwise, <c>false</c>.</returns>
        public static bool TryParse(string value, out AxisAligned2DMirroring result)
        {
            return TryParse(value, NumberStyles.Integer, null, out result);
        }

        /// <summary>
        /// Converts the string returned by <see cref="ToString"/> to an equivalent <see cref="AxisAligned2DMirroring"/> object.
        /// </summary>
        /// <param name="value">The string representing the number to convert.</param>
        /// <param name="style">A bitwise combination of enumeration values that indicates the permitted format of <paramref name="value"/>. Typically it will be <see cref="NumberStyles.Integer"/>.</param>
        /// <param name="provider">An object that supplies culture-specific formatting information about <paramref name="value"/> for value.</param>
        /// <param name="result">A new value constructed from <paramref name="value"/>, if method returned <c>true</c>, otherwise <see cref="None"/>.</param>
        /// <returns><c>true</c> if <paramref name="value"/> was converted successfully; otherwise, <c>false</c>.</returns>
        public static bool TryParse(string value, NumberStyles style, IFormatProvider provider, out AxisAligned2DMirroring result)
        {
            byte prepResult;

            // Every false return leaves the result at None.
            result = None;

            if (!byte.TryParse(value, style, provider, out prepResult)) return false;
            // A valid byte above 3 is rejected instead of being masked, unlike the explicit
            // numeric conversions.
            if (prepResult > 3) return false;

            result = (AxisAligned2DMirroring) prepResult;

            return true;
        }

        /// <summary>
        /// Tries to parse according to a specified rule.
        /// </summary>
        /// <param name="value">The string representation of a rotation.</param>
        /// <returns>A new value constructed from <paramref name="value"/>.</returns>
        /// <exception cref="ArgumentException">Thrown when parse is not possible.</exception>
        public static AxisAligned2DMirroring Convert(string value)
        {
            AxisAligned2DMirroring result;
            if (TryConvert(value, out result)) return result;

            // Text that names no value, such as a digit string, ends up here.
            throw new ArgumentException(string.Format(ExceptionMessageTemplate, value, typeof(AxisAligned2DMirroring)));
        }

        /// <summary>
        /// Tries to parse according to a specified rule.
        /// </summary>
        /// <param name="value">The string representation of a rotation.</param>
        /// <param name="result"><see cref="AxisAligned2DMirroring"/> instance.</param>
        /// <returns><c>true</c> if same as value, otherwise <c>false</c></returns>
        public static bool TryConvert(string value, out AxisAligned2DMirroring result)
        {
            // Only the enum names are matched, compared case-insensitively with the invariant
            // culture. Digit strings such as "1" do not match and return false. A null value
            // throws from Trim.
            result = None;

            value = value.Trim();
            // Empty or whitespace-only text succeeds and gives None. Because of this, an empty XML
            // element reads back as None.
            if (string.IsNullOrWhiteSpace(value)) return true;

            // This returns the four names None, Horizontal, Vertical and All.
            var names = Enum.GetNames(typeof(Value));

            var name = false;
            for (var i = 0; i < names.Length; i++)
            {
                if (!(name = string.Compare(value, names[i], StringComparison.InvariantCultureIgnoreCase) == 0)) continue;

                // The matched name is turned back into its number, which is always 0..3, and then
                // mapped to the shared instance.
                result = MapUsingUnsignedLong((byte) (Value) Enum.Parse(typeof(Value), names[i]));
                return true;
            }

            // Reaching this point means no name matched.
            if (!name) return false;
            return true;
        }

        /// <summary>
        /// Exemplar of <see cref="object.Equals(object)"/>.
        /// </summary>
        /// <param name="obj">Instance of type <see cref="object"/> to compare.</param>
        /// <returns><c>true</c> if two instances represent same rotation, otherwise <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // A boxed instance is unwrapped to its field. Any other object is compared as is, so
            // only a boxed private Value with the same number is also equal. Null and unrelated
            // types give false.
            return this._value.Equals((obj as AxisAligned2DMirroring?)?._value ?? obj);
        }

        /// <summary>
        /// Exemplar of <see cref="object.GetHashCode"/>.
        /// </summary>
        /// <returns>A hash code for the current <see cref="AxisAligned2DMirroring"/> instance.</returns>
        public override int GetHashCode()
        {
            // This hashes the enum, so instances that are equal by Equals always share a hash.
            return _value.GetHashCode();
        }

        /// <summary>
        /// Exemplar of <see cref="object.ToString"/>.
        /// </summary>
        /// <returns>A string representing the instance of type <see cref="AxisAligned2DMirroring"/>.</returns>
        public override string ToString()
        {
            // This writes the enum name, for example "Horizontal" or "All". It is the form that
            // TryConvert and ReadXml read back, not the numeric form that Parse reads.
            return _value.ToString();
        }

        /// <summary>
        /// Exemplar of <see cref="IComparable.CompareTo(object)"/>.
        /// </summary>
        /// <param name="obj">Instance of type <see cref="object"/> to compare.</param>
        /// <returns>First property that is not due to equality, or <c>0</c> if all values are same.</returns>
        /// <exception cref="ArgumentException">obj is not the same type as this instance.</exception>
        int IComparable.CompareTo(object obj)
        {
            // Any other type is rejected before the unboxing cast below.
            if (!(obj is AxisAligned2DMirroring || obj is AxisAligned2DMirroring.Value)) throw new ArgumentException("obj is not the same type as this instance.");

            return CompareTo((AxisAligned2DMirroring) obj);
        }

        /// <summary>
        /// Exemplar of <see cref="IComparable{T}.CompareTo"/>.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>First property that is not due to equality, or <c>0</c> if all values are same.</returns>
        public int CompareTo(AxisAligned2DMirroring other)
        {
            // Values are ordered by number: None < Horizontal < Vertical < All.
            return _value.CompareTo(other._value);
        }

        /// <summary>
        /// Exemplar of <see cref="IEquatable{T}.Equals(T)"/>.
        /// </summary>
        /// <param name="other">An instance to compare with this instance.</param>
        /// <returns><c>true</c> if two instances represent same rotation, otherwise <c>false</c>.</returns>
        public bool Equals(AxisAligned2DMirroring other)
        {
            // This boxes the value and goes through Equals(object), so both overloads always
            // agree.
            return Equals((object)other);
        }

        /// <summary>
        /// Exemplar of <see cref="IXmlSerializable.GetSchema"/>.
        /// </summary>
        /// <returns><c>null</c>.</returns>
        public XmlSchema GetSchema()
        {
            // Returning null is what the IXmlSerializable contract expects when no schema is
            // supplied.
            return null;
        }

        /// <summary>
        /// Exemplar of <see cref="IXmlSerializable.ReadXml"/>.
        /// </summary>
        /// <param name="reader"><see cref="XmlReader"/> to read value from.</param>
        public void ReadXml(XmlReader reader)
        {
            // The element text must be one of the names written by WriteXml. Empty text gives
            // None, and an unknown name throws ArgumentException from Convert.
            _value = Convert(reader.ReadElementContentAsString())._value;
        }

        /// <summary>
        /// Exemplar of <see cref="IXmlSerializable.WriteXml"/>.
        /// </summary>
        /// <param name="writer"><see cref="XmlWriter"/> to write value to.</param>
        public void WriteXml(XmlWriter writer)
        {
            // Only the bare name is written as element content, so WriteXml and ReadXml round-trip
            // each other.
            writer.WriteString(ToString());
        }

        /// <summary>
        /// This maps a number to one of the shared instances. Callers mask to 0..3 first, and
        /// anything larger falls to the default and becomes All.
        /// </summary>
        private static AxisAligned2DMirroring MapUsingUnsignedLong(ulong value)
        {
            switch (value)
            {
                case 0:
                    return None;
                case 1:
                    return Horizontal;

                case 2:
                    return Vertical;

                case 3:
                    return All;

                default:
                    return All;
            }
        }

        #endregion
    }
}
