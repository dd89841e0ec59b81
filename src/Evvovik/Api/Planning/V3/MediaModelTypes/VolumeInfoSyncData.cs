/*
 * Two carriers of panorama curve and patient pose values. VolumeInfoSyncData holds each value as
 * optional, and HasPanData and HasPatientPoseData report which groups were supplied.
 * VolumeInfoSyncDataComplete requires every value and offers ValuesEquals to compare two full
 * sets. Both reject a negative thickness through an assertion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Api.Planning.V3.MediaModelTypes
{
    public class VolumeInfoSyncData
    {
        public VolumeInfoSyncData(
            IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> panoramaCurveControlPoints = null,
            double? panoramaCurveThickness = null,
            double? panoramaCurveRotationZ = null,
            Vector? panoramaCurveTranslationXy = null,
            Pose3D patientPose = null)
        {
            // A null thickness skips the check, and only a supplied value must be at least 0. For
            // example, 0 passes while -0.5 fails the assertion.
            if (panoramaCurveThickness != null)
            {
                Assertion.IsTrue(panoramaCurveThickness >= 0, "panoramaCurveThickness must be >= 0.");
            }
            PanoramaCurveControlPoints = panoramaCurveControlPoints;
            PanoramaCurveThickness = panoramaCurveThickness;
            PanoramaCurveRotationZ = panoramaCurveRotationZ;
            PanoramaCurveTranslationXy = panoramaCurveTranslationXy;
            PatientPose = patientPose;
        }

        public IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> PanoramaCurveControlPoints { get; private set; }

        public double? PanoramaCurveThickness { get; private set; }

        public double? PanoramaCurveRotationZ { get; private set; }

        public Vector? PanoramaCurveTranslationXy { get; private set; }

        public Pose3D PatientPose { get; private set; }

        /// <summary>
        /// True when any one of the four panorama values is set; the patient pose plays no part
        /// here.
        /// </summary>
        public bool HasPanData()
        {
            return
                PanoramaCurveControlPoints != null ||
                PanoramaCurveRotationZ != null ||
                PanoramaCurveThickness != null ||
                PanoramaCurveTranslationXy != null;
        }

        public bool HasPatientPoseData()
        {
            return PatientPose != null;
        }
    }

    /// <summary>
    /// Variant in which every value is required; it can only be constructed inside this assembly,
    /// unlike the public optional form.
    /// </summary>
    public class VolumeInfoSyncDataComplete
    {
        internal VolumeInfoSyncDataComplete(
            IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> panoramaCurveControlPoints,
            double panoramaCurveThickness,
            double panoramaCurveRotationZ,
            Vector panoramaCurveTranslationXy,
            Pose3D patientPose)
        {
            Assertion.NotNull(panoramaCurveControlPoints, () => panoramaCurveControlPoints);
            // Thickness must be at least 0 here as well, while rotation has no range check.
            Assertion.IsTrue(panoramaCurveThickness >= 0, "panoramaCurveThickness must be >= 0.");
            Assertion.NotNull(panoramaCurveTranslationXy, () => panoramaCurveTranslationXy);
            Assertion.NotNull(patientPose, () => patientPose);
            
            PanoramaCurveControlPoints = panoramaCurveControlPoints;
            PanoramaCurveThickness = panoramaCurveThickness;
            PanoramaCurveRotationZ = panoramaCurveRotationZ;
            PanoramaCurveTranslationXy = panoramaCurveTranslationXy;
            PatientPose = patientPose;
        }

        public IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> PanoramaCurveControlPoints { get; private set; }

        public double PanoramaCurveThickness { get; private set; }

        public double PanoramaCurveRotationZ { get; private set; }

        public Vector PanoramaCurveTranslationXy { get; private set; }

        public Pose3D PatientPose { get; private set; }

        /// <summary>
        /// Compares by value and returns false for a null other. Control point counts are compared
        /// first, then each pair of points in enumeration order, so the same points in a different
        /// order count as unequal. Thickness and rotation use exact double equality, while the pose
        /// uses Pose3D.Equals, which compares angles with AlmostEqual.
        /// </summary>
        internal bool ValuesEquals(VolumeInfoSyncDataComplete other)
        {
            if (other == null)
            {
                return false;
            }
            if (PanoramaCurveControlPoints.Count != other.PanoramaCurveControlPoints.Count)
            {
                return false;
            }
            for (var i = 0; i < PanoramaCurveControlPoints.Count; i++)
            {
                var a = PanoramaCurveControlPoints.ElementAt(i);
                var b = other.PanoramaCurveControlPoints.ElementAt(i);
                // These are WPF Point3D values, whose Equals compares X, Y and Z exactly.
                if (!a.Equals(b))
                {
                    return false;
                }
            }

            return
                PanoramaCurveThickness == other.PanoramaCurveThickness &&
                PanoramaCurveRotationZ == other.PanoramaCurveRotationZ &&
                PanoramaCurveTranslationXy.Equals(other.PanoramaCurveTranslationXy) &&
                PatientPose.Equals(other.PatientPose);
        }
    }
}
