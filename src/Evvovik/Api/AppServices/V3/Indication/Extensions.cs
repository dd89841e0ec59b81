/*
 * Maps an indication text to the API snippet type, keeping only its ShortText.
 */
using Evvovik.Api.AppServices.V3.Types.Indication;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

namespace Evvovik.Api.AppServices.V3.Indication
{
    internal static class Extensions
    {
        public static LocalizedSnippetText ToApiType(this IndicationText that)
        {
            return new LocalizedSnippetText { Text = that.ShortText };
        }
    }
}
