/*
 * Converts an indication text to the API snippet type, carrying over only its short text.
 */
using Evvovik.Api.AppServices.V5.Types.Indication;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

namespace Evvovik.Api.AppServices.V5.Indication
{
	internal static class Extensions
	{
		public static LocalizedSnippetText ToApiType(this IndicationText indicationText)
		{
			return new LocalizedSnippetText
			{
				Text = indicationText.ShortText
			};
		}
	}
}
