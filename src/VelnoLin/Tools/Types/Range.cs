namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// Lets the type argument be inferred: Range.Of(3, 5) gives Range&lt;int&gt; [3,5].
    /// </summary>
    public static class Range
    {
        public static Range<TItem> Of<TItem>(TItem minimum, TItem maximum) where TItem : System.IComparable<TItem>
        {
            return new Range<TItem>(minimum, maximum);
        }
    }

    /// <summary>
    /// A closed set of values [Minimum, Maximum].
    /// </summary>
    public struct Range<TItem> where TItem : System.IComparable<TItem>
    {
        public Range(TItem minimum, TItem maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public TItem Minimum { get; }

        public TItem Maximum { get; }

        public override string ToString()
        {
            return string.Format("[{0} - {1}]", Minimum, Maximum);
        }
    }
}
