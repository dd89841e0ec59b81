/*
 * Produces the 2D image of a planar slice through a volume and caches it. GetImage maps the
 * scene's view rectangle into volume coordinates with the inverse of the volume transform and
 * samples a slice. It can average that slice with slices one smallest voxel edge in front and
 * behind, then runs the filter in place if one is set. It stores the result together with the
 * inputs it was built from, and later calls return the cached image until an input changes or
 * ForceProjectionImageGeneration is set. Activation registers a 2D image renderer.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Renderers;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelVolume2DSlice : SceneModelVolume2DImage<Scene2D>
    {
        public SceneModelVolume2DSlice(SceneModelConfig<Scene2D> config, VolumeScan volume, ITransferFuncLutProvider<uint> transferFunction)
            : base(config, volume, transferFunction)
        {
        }

        /// <summary>
        /// Inputs of the last computed slice, which GetImage compares to decide whether to
        /// recompute.
        /// </summary>
        private Matrix3D _previousMatrix;
        private double _previousResolution;
        private OrientedRectangle _previousViewRectangle;

        public bool AverageThreeSlices { get; set; }

        public override Scene SceneBase => Scene;

        /// <summary>
        /// A rectangle with the view's width and height, centred on the origin, shifted by the
        /// panning and placed at z = 0.5. For example, a 200x100 view panned by (10, 0) starts at
        /// (-90, -50, 0.5).
        /// </summary>
        public override OrientedRectangle RenderRectangle
        {
            get
            {
                var width = Scene.ViewRectangle.U.Length;
                var height = Scene.ViewRectangle.V.Length;
                var panning = new OrientedRectangle()
                {
                    P = new Point3D(-width / 2 + Scene.Panning.X, -height / 2 + Scene.Panning.Y, 0.5),
                    U = new Vector3D(width, 0, 0),
                    V = new Vector3D(0, height, 0),
                };
                return panning;
            }
        }

        private bool _previousAverageThreeSlices;

        /// <summary>
        /// Cached result returned while no input has changed; null until the first computation.
        /// </summary>
        private Image2DUShortCli _volumeSlice;

        public override Image2DUShortCli GetImage()
        {
            // Without volume data the method returns null, and the cache and stored inputs stay as
            // they were.
            if (VolumeData == null)
            {
                return null;
            }

            // Inverted so that it maps the world coordinates of the view rectangle into volume
            // coordinates.
            var transform = Volume.CurrentTransform.Matrix;
            transform.Invert();

            // Read once, so the comparison, the computation and the stored state all use one
            // value.
            var averageThreeSlices = AverageThreeSlices;

            if ((_previousViewRectangle.U != Scene.ViewRectangle.U) ||
                (_previousViewRectangle.V != Scene.ViewRectangle.V) ||
                (_previousViewRectangle.P != Scene.ViewRectangle.P) ||
                (!_previousResolution.Equals(Scene.Resolution)) ||
                (_previousMatrix != transform) ||
                (_previousAverageThreeSlices != averageThreeSlices) || ForceProjectionImageGeneration)
            {
                // Cleared before computing, so the force flag triggers a single recomputation.
                ForceProjectionImageGeneration = false;
                double resolution = Scene.Resolution;
                var resVector = new System.Windows.Vector(resolution, resolution);

                var volumeProcessing = new VolumeProcessingCLI(VolumeData);

                var viewRectOnVolume = Scene.ViewRectangle;
                // Matrix3D.Transform on a Vector3D ignores the translation. As a result u and v
                // are only rotated and scaled, while the corner p is fully transformed.
                var p = transform.Transform(viewRectOnVolume.P);
                var u = transform.Transform(viewRectOnVolume.U);
                var v = transform.Transform(viewRectOnVolume.V);

                var centreSlice = volumeProcessing.ComputeSlice(p, u, v, resVector);
                if (averageThreeSlices)
                {
                    // The neighbour slices sit one smallest voxel edge along the plane normal on
                    // each side in world space, then go through the same transform.
                    var normal = viewRectOnVolume.Normal();
                    var distOfSlices = System.Math.Min(Volume.VoxelSize.Z, System.Math.Min(Volume.VoxelSize.Y, Volume.VoxelSize.X));
                    var nextP = transform.Transform(viewRectOnVolume.P + normal * distOfSlices);
                    var nextSlice = volumeProcessing.ComputeSlice(nextP, u, v, resVector);
                    var previousP = transform.Transform(viewRectOnVolume.P - normal * distOfSlices);
                    var previousSlice = volumeProcessing.ComputeSlice(previousP, u, v, resVector);

                    // Handles to the three slice objects. Each allocated handle is freed below,
                    // whether or not averaging succeeded.
                    var nextHandle = GCHandle.Alloc(nextSlice);
                    var previousHandle = GCHandle.Alloc(previousSlice);
                    GCHandle centreHandle = new GCHandle();
                    try
                    {
                        centreHandle = GCHandle.Alloc(centreSlice);
                        if (centreHandle.IsAllocated && nextHandle.IsAllocated && previousHandle.IsAllocated)
                        {
                            // The average is written into the centre slice, which is the
                            // image that gets filtered and cached.
                            PostProcessing.SliceUtils.ComputeAverage(centreSlice, nextSlice, previousSlice);
                        }
                        else
                        {
                            System.Console.WriteLine("Unallocated handles encountered during averaging, skipping!");
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception from averaging is only logged, and the centre slice is
                        // still used as it stands.
                        System.Console.WriteLine("Exception during averaging: " + e);
                    }
                    finally
                    {
                        if (centreHandle.IsAllocated)
                        {
                            centreHandle.Free();
                        }
                    }
                    if (nextHandle.IsAllocated)
                    {
                        nextHandle.Free();
                    }
                    if (previousHandle.IsAllocated)
                    {
                        previousHandle.Free();
                    }
                }
                if (FilterFunction != null)
                {
                    // The filter receives the slice's native pointer, so it changes the cached
                    // image in place; the volume's maximum gray value is passed along with it.
                    var filterData = new QuatatoFilterData(
                        centreSlice.ImageDataPtr,
                        (uint)Volume.DataProperties.MaxGrayValue,
                        centreSlice.Stride,
                        centreSlice.Width,
                        centreSlice.Height,
                        System.Windows.Media.PixelFormats.Gray16);
                    FilterFunction(filterData);
                }
                _volumeSlice = centreSlice;

                // These are stored only after the image is built, so a throw earlier leaves the
                // previous inputs in place.
                _previousViewRectangle = viewRectOnVolume;
                _previousResolution = resolution;
                _previousMatrix = transform;
                _previousAverageThreeSlices = averageThreeSlices;

                // Asks the scene to redraw with the new slice.
                Scene.RenderScene();
            }

            return _volumeSlice;
        }

        protected override void OnActivate()
        {
            AddRenderer(new Renderer2DImage(new PriorityInfo(10000), this));
        }
    }
}
