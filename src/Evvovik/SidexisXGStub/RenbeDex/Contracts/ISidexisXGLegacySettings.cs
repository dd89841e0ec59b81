namespace Evvovik.SidexisXGStub.RenbeDex.Contracts
{
    /// <summary>
    /// Read-only settings for the legacy imaging bridge; every member is a getter, so
    /// implementations decide where values come from and callers cannot change them through this
    /// contract. The four marker flags split into two independent pairs: when markers are applied
    /// (after acquisition, before export) and to which images (intraoral and video, all others). A
    /// caller likely needs one flag from each pair set for markers to appear. Both wait times are
    /// whole seconds; LegacyWindowDelay gives no unit here.
    /// </summary>
    public interface ISidexisXGLegacySettings
    {
        /// <summary>
        /// Path to legacy files
        /// </summary>
        string XGLegacyPath { get; }

        /// <summary>
        /// Returns the version number of the current SIDEXIS installation
        /// </summary>
        string DirectDentalVersion { get; }

        /// <summary>
        /// Returns the version number of current application.
        /// </summary>
        string ApplicationVersion { get; }

        /// <summary>
        /// Returns the version number of current application. This is formatted as x.yz.dd, with x=x, y=y, z=z and d=build date.
        /// </summary>
        string PrettyVersion { get; }

        /// <summary>
        /// The version of the executeable.
        /// </summary>
        /// <remarks>This is for internal use only.</remarks>
        string XgFormatedVersion { get; }

        /// <summary>
        /// Returns the value of the NameOnInt entry.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>Indicates whether the HW string shall be replaced according to the <see cref="RenbeDex.xml"/> settings file.</summary>
        bool ChangeHWStringForPreDataCompleteEvent { get; }

        /// <summary>True if L and R markers of the defined intraoral xray device shall be applied after image acquisition</summary>
        bool ApplyLRMarkersAfterAcquisition { get; }

        /// <summary>True if L and R markers of the defined intraoral device shall be applied before XG exports an exam</summary>
        bool ApplyLRMarkersBeforeExport { get; }

        /// <summary>True if L and R markers of the defined intraoral xray device shall be applied to intraoral and video images</summary>
        bool ApplyLRMarkersToIntraoralAndVideoImages { get; }

        /// <summary>True if L and R markers of the defined intraoral xray device shall be applied to all other images (e.g. to extraoral images)</summary>
        bool ApplyLRMarkersToOtherImages { get; }

        /// <summary>See RenbeDex.ini, section Settings, entry WaitForDD_InSeconds</summary>
        int WaitSecondsForNeededCommunication { get; }

        /// <summary>See RenbeDex.ini, section Settings, entry WaitForDD_OptionalOptional___InSeconds</summary>
        int WaitSecondsForOptionalCommunication { get; }

        /// <summary>See RenbeDex.ini, section Settings, entry LegacyWindowDelay</summary>
        int LegacyWindowDelay { get; }
    }
}
