namespace VelnoLin.Tools.Types
{
    /// <summary>
    /// The type of image: xray, ...
    /// </summary>
    public enum PrimaryAcquisitionType
    {
        /// <summary>
        /// Empty is first, so an unset value is Empty.
        /// </summary>
        Empty,
        Anything,
        XRay,
        Other
    }

    /// <summary>
    /// Subtype for the xray image: intraoral, volume, ...
    /// </summary>
    public enum SecondaryAcquisitionType
    {
        /// <summary>
        /// Empty is first, so an unset value is Empty.
        /// </summary>
        Empty,
        Anything,
        ExtraoralPanorama,
        ExtraoralCeph,
         ExtraoralSagital,
        Intraoral,
        Volume,
        Other
    }
}
