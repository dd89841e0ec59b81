namespace Evvovik.Quatato.Utilities
{
    /// <summary>
    /// Idea: a "Range" is an closed set of values [3,5] where the valuetypes implement IComparable.
    /// Read More: http://stackoverflow.com/questions/342018/range-types-in-c-sharp
    /// </summary>
    public struct Range
    {
        /// <summary>
        /// Lets the type argument be inferred: Range.Of(3, 5) gives Range&lt;int&gt; [3,5].
        /// </summary>
        public static Range<TItem> Of<TItem>(TItem min, TItem max) where TItem : System.IComparable<TItem>
        {
            return new Range<TItem>(min, max);
        }
    }

    /// <summary>
    /// Idea: a "Range" is an closed set of values [3,5].
    /// Read More: http://stackoverflow.com/questions/342018/range-types-in-c-sharp
    /// </summary>
    public struct Range<TItem> where TItem : System.IComparable<TItem>
    {
        private readonly TItem _maximum;
        private readonly TItem _minimum;

        public Range(TItem min, TItem max)
        {
            _minimum = min;
            _maximum = max;
        }

        public TItem Maximum
        {
            get { return _maximum; }
        }

        public TItem Minimum
        {
            get { return _minimum; }
        }

        /// <summary>
        /// Checks if the given range <param name="Range"/> is inside of this range... so <c ref="System.Range"/> is completely within this range.
        /// </summary>
        public bool ContainsRange(Range<TItem> Range)
        {
            // An inverted range (min > max) on either side makes this false.
            return IsValid() && Range.IsValid() && ContainsValue(Range.Minimum) && ContainsValue(Range.Maximum);
        }

        /// <summary>
        /// Checks if this range is inside of the given range <param name="Range"/> ... so completely within <param name="Range"/>.
        /// </summary>
        public bool IsInsideRange(Range<TItem> Range)
        {
            return IsValid() && Range.IsValid() && Range.ContainsValue(this.Minimum) && Range.ContainsValue(this.Maximum);
        }

        public bool ContainsValue(TItem value)
        {
            // Both bounds are inclusive. No validity check is made, so an inverted range contains
            // nothing, and a null Minimum throws.
            return (Minimum.CompareTo(value) <= 0) && (value.CompareTo(Maximum) <= 0);
        }

        public bool IsValid()
        {
            // A range with min equal to max is valid and holds exactly one value.
            return Minimum.CompareTo(Maximum) <= 0;
        }

        public override string ToString()
        {
            return string.Format("[{0} - {1}]", Minimum, Maximum);
        }
    }
}
