/*
 * Backs the panorama curve editor for one volume. It builds a panorama frame and an axial slice
 * frame, and lets the user replace the panorama spline with a named preset from global
 * configuration. The presets are indexed by name once, at construction. LoadAndSetSpline reads
 * from that index through LoadSpline, and GetPresetNameFromCurrentControlPoints searches it the
 * other way to name the curve now shown. IsModified compares the frame's default region with the
 * custom region set by the constructor and by LoadAndSetSpline.
 */
using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.VolumeAdjustment.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.VolumeAdjustment.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Debugging;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.VolumeAdjustment
{
    internal class PanoramaCurveEditorModel : IPanoramaCurveEditorModel
    {
        /// <summary>
        /// Maps each preset name to its control points and is built once by the constructor;
        /// ToDictionary throws if two presets share a name.
        /// </summary>
        private readonly Dictionary<string, List<System.Windows.Media.Media3D.Point3D>> _curveConfigurations;
        private readonly ILogger _logger;
        private readonly IEnumerable<string> _panoramaCurveNames;

        public PanoramaCurveEditorModel(ISidexisMediaFrameFactory mediaFrameFactory,
            IVolumeModel volume,
            IFenterixCategorizedConfiguration configuration,
            ILogger logger)
        {
            _logger = logger;

            MediaFramePanoramaModel = mediaFrameFactory.CreatePanoramaFrame(volume);
            MediaFrameVolumeAxialModel = mediaFrameFactory.CreatePlanarFrame(volume, (MFTypePlanar)MFTypes.PlanarSliceAxial);
            MediaFrameVolumeAxialModel.Title = volume.Name + ", " + Resources.Axial;
            // The panorama frame starts with the inverse of the patient pose relative to the
            // device as its view transform. It edits a clone of the volume's panorama curve rather
            // than the volume's own object.
            MediaFramePanoramaModel.CustomVolumeViewTransformation = volume.PatientPoseRelativeToDevice.Inverse();
            MediaFramePanoramaModel.CustomPanoramaRegion = volume.PanoramaCurve.Clone();

            var loaded = configuration.LoadGlobalConfigurationFor<PancurveConfigurations>();
            _curveConfigurations = loaded.CurveConfigurations.ToDictionary(key => key.Name, value => value.ControlPoints);

            // Only presets whose names start with "Mandibula" are offered by name, and the list is
            // taken once.
            _panoramaCurveNames = _curveConfigurations
                .Where(it => it.Key.StartsWith("Mandibula"))
                .Select(it => it.Key)
                .ToList();

            if (!DesignTime.IsInDesignMode)
            {
                this.RegisterForDebug();
            }
        }

        public IEnumerable<string> PanoramaCurveNames
        {
            get
            {
                return _panoramaCurveNames;
            }
        }

        public IMediaFrameVolPanoramaModel MediaFramePanoramaModel { get; private set; }
        public IMediaFrameVolSliceProjection MediaFrameVolumeAxialModel { get; private set; }

        public bool IsModified
        {
            get
            {
                return !MediaFramePanoramaModel.DefaultPanoramaRegion.Equals(
                    MediaFramePanoramaModel.CustomPanoramaRegion);
            }
        }

        /// <summary>
        /// Returns the first preset whose control points equal the effective spline's points
        /// exactly and in the same order, or null when none does.
        /// </summary>
        public string GetPresetNameFromCurrentControlPoints()
        {
            var currentLoaded = MediaFramePanoramaModel.EffectivePanoramaRegion
                .GetValueOrDefault(i => i.Spline.ControlPoints, null)
                .ToList();

            foreach (var keyValuePair in _curveConfigurations)
            {
                if (keyValuePair.Value.SequenceEqual(currentLoaded))
                {
                    return keyValuePair.Key;
                }
            }

            return null;
        }

        public void LoadAndSetSpline(string name)
        {
            var spline = LoadSpline(name);
            var oldPanoramaRegion = MediaFramePanoramaModel.EffectivePanoramaRegion;
            // The focus point's height is read before the region is replaced. It is then put back
            // below, together with the X and Y the focus point has after the swap.
            var z = MediaFramePanoramaModel.FocusPoint.RoiPosition.Z;

            // The new region keeps the old up vector, thickness, height, ROI offset, rotation and
            // XY translation; only the spline's points change.
            MediaFramePanoramaModel.CustomPanoramaRegion =
                new VelnoLin.Business.MediaManagement.Contracts.BaseTypes.PanoramaRegion(oldPanoramaRegion.Up,
                    oldPanoramaRegion.Thickness,
                    oldPanoramaRegion.Height,
                    new VelnoLin.Business.MediaManagement.Contracts.BaseTypes.FenterixSpline(spline, oldPanoramaRegion.Spline.RotationZ, oldPanoramaRegion.Spline.TranslationXY),
                    oldPanoramaRegion.SplineRoiOffset);

            var splinenFocusPoint = MediaFramePanoramaModel.FocusPoint.RoiPosition;
            MediaFramePanoramaModel.SetRoiPosition(new System.Windows.Media.Media3D.Point3D(splinenFocusPoint.X,
                splinenFocusPoint.Y,
                z));
        }

        /// <summary>
        /// An unknown name is logged and gives an empty point list. A known name's points are
        /// copied with Z set to 0.0, so the preset is used as a flat curve.
        /// </summary>
        private IEnumerable<System.Windows.Media.Media3D.Point3D> LoadSpline(string name)
        {
            if (!_curveConfigurations.ContainsKey(name))
            {
                _logger.Error("could not find panorama curve with name: " + name);
                return new List<System.Windows.Media.Media3D.Point3D>();
            }

            return (from it in _curveConfigurations[name] select new System.Windows.Media.Media3D.Point3D(it.X, it.Y, 0.0)).ToList();
        }
    }
}
