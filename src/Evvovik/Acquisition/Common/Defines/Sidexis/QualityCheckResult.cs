// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines.Sidexis
{
    /// <summary>
    /// Groups a quality check type with three raw byte payloads held as public fields.
    /// </summary>
    public class QualityCheckResult
    {
        public QualityCheckType QualityCheckType;
        public byte[] TiffImage;
        public byte[] Result;
        public byte[] ImageContainer;
    }
}
