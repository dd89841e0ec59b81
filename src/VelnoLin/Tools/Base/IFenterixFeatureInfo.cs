namespace VelnoLin.Tools.Base
{
    /// <summary>
    /// Combines the information whether a technical feature is available/enabled in an application<br />
    /// Currently only distinguishes between supporting types of volume data like CT or not.
    /// (It is still based on the FENTERIX.Desktop version, which could support 2
    /// different renderer types: Volume and Backbuffer). They are all removed in FENTERIX.Desktop.Neuro
    /// </summary>
    public interface IFenterixFeatureInfo
    {
        /// <summary>
        /// True only when the feature is both available and enabled.
        /// </summary>
        bool SupportsVolumeData { get; }
    }
}
