using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Hold the volume attribute values which should be synchronized with Sidexis' attributes.
	/// </summary>
	/// <remarks>
	/// A value may be null if this value should not be changed.
	/// </remarks>
	public class VolumeInfoSyncData
	{
		/// <summary>
		/// Each argument defaults to null, which means that value is left unchanged during
		/// synchronisation.
		/// </summary>
		public VolumeInfoSyncData(IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> panoramaCurveControlPoints = null,
			double? panoramaCurveThickness = null,
			double? panoramaCurveRotationZ = null,
			Vector? panoramaCurveTranslationXy = null,
			Pose3D patientPose = null, Pose3D volumePose = null)
		{
			if (panoramaCurveThickness.HasValue)
			{
				// Only a given thickness is checked; a negative value fails the assertion, while
				// null passes.
				Assertion.IsTrue(panoramaCurveThickness >= 0, "panoramaCurveThickness must be >= 0.");
			}

			// The point collection is stored by reference, not copied.
			PanoramaCurveControlPoints = panoramaCurveControlPoints;
			PanoramaCurveThickness = panoramaCurveThickness;
			PanoramaCurveRotationZ = panoramaCurveRotationZ;
			PanoramaCurveTranslationXy = panoramaCurveTranslationXy;
			PatientPose = patientPose;
			VolumePose = volumePose;
		}

		/// <summary>
		/// Gets the pan layer curve control points if exist and if desired.
		/// </summary>
		public IReadOnlyCollection<System.Windows.Media.Media3D.Point3D> PanoramaCurveControlPoints { get; private set; }

		/// <summary>
		/// Gets the pan layer curve thickness (in mm).
		/// </summary>
		public double? PanoramaCurveThickness { get; private set; }

		/// <summary>
		/// Gets the pan layer curve orientation (around the incisal-occlusal axis) in degree. 
		/// </summary>
		public double? PanoramaCurveRotationZ { get; private set; }

		/// <summary>
		/// Gets the pan layer curve displacement in 2D (in mm).
		/// </summary>
		public Vector? PanoramaCurveTranslationXy { get; private set; }

		/// <summary>
		/// Gets the patient pose (in degree). In addition to the roll, pitch and yaw values the IEC coordinates may also be specified.
		/// </summary>
		public Pose3D PatientPose { get; private set; }

		/// <summary>
		/// Gets the volume pose (in degree). 
		/// </summary>
		public Pose3D VolumePose { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this instance has pan layer data.
		/// </summary>
		public bool HasPanData()
		{
			// Any one pan value being set is enough; PatientPose and VolumePose are reported
			// separately.
			return
				PanoramaCurveControlPoints != null ||
				PanoramaCurveRotationZ != null ||
				PanoramaCurveThickness != null ||
				PanoramaCurveTranslationXy != null;
		}

		/// <summary>
		/// Gets a value indicating whether this instance has patient pose data.
		/// </summary>
		public bool HasPatientPoseData()
		{
			return PatientPose != null;
		}

		/// <summary>
		/// Gets a value indicating whether this instance has volume pose data.
		/// </summary>
		public bool HasVolumePoseData()
		{
			return VolumePose != null;
		}
	}
}
