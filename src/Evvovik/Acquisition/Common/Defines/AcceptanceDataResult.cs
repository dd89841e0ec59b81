/*
 * A data result that reports the fixed order result type AcceptanceDataResult and carries raw
 * quality check info bytes.
 */
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    public class AcceptanceDataResult : DataResult
    {
        public override string OrderResultType
        {
            get { return "AcceptanceDataResult"; }
        }

        public byte[] QualityCheckInfo { get; set; }

        public AcceptanceDataResult()
        {
        }
    }
}
