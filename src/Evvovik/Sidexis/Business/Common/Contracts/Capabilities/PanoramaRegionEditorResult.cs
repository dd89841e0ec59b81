using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    public class PanoramaRegionEditorResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PanoramaRegionEditorResult"/> class.
        /// </summary>
        /// <param name="panRegion">The pan region.</param>
        /// <param name="patientPose">The patient pose.</param>
        public PanoramaRegionEditorResult(PanoramaRegion panRegion, Pose3D patientPose)
        {
            // Both values are stored unchanged and are read-only afterwards.
            _panRegion = panRegion;
            _patientPose = patientPose;
        }

        /// <summary>
        /// Gets the PanRegion
        /// </summary>
        /// <value>
        /// The PanRegion
        /// </value>
        public PanoramaRegion PanRegion => _panRegion;

        /// <summary>
        /// Gets the patient pose.
        /// </summary>
        /// <value>
        /// The patient pose.
        /// </value>
        public Pose3D PatientPose => _patientPose;

        #region private member

        private readonly PanoramaRegion _panRegion;
        private readonly Pose3D _patientPose;

        #endregion private member
    }
}
