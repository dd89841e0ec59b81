namespace Evvovik.Sidexis.Business.Common.Contracts.Indication
{
    /// <summary>
    /// One text snippet for an indication: its position among the snippets, the short text shown
    /// on its button and the long text it inserts.
    /// </summary>
    public class IndicationText
    {
        public IndicationText(int index, string shortText, string longText)
        {
            Index = index;
            ShortText = shortText;
            LongText = longText;
        }

        public int Index { get; }

        public string ShortText { get; }

        public string LongText { get; }
    }
}
