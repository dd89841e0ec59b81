/*
 * Picks the card id to report. The external patient id wins when it is non-empty; otherwise the
 * internal card id is used only if the flag allows it; otherwise the result is an empty string.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public class SlidaCard
    {
        public static string GetSlidaCompliantCardId(string externalPatientId, string internalCardId, bool reportInternalIdIfExternalIsMissing)
        {
            var cardId = string.Empty;
            if (!string.IsNullOrEmpty(externalPatientId))
            {
                cardId = externalPatientId;
            }
            else if (!string.IsNullOrEmpty(internalCardId) && reportInternalIdIfExternalIsMissing)
            {
                cardId = internalCardId;
            }
            return cardId;
        }
    }
}
