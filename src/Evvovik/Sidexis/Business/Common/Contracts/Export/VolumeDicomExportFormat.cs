namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    /// <summary>
    /// DICOM export format for volumes
    /// </summary>
    public enum VolumeDicomExportFormat
    {
        /// <summary>
        /// Dcm
        /// </summary>
        Dcm,

        /// <summary>
        /// Dicomdir
        /// </summary>
        Dicomdir
    }
}
