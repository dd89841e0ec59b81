/*
 * Builds parallel-projection images of a volume scan for a 2D scene, either on the calling thread
 * or on a background task. Both paths take a ParallelProjectionData snapshot of the scene's slice
 * plane, extent, thickness and ROI, run ComputeProjection on it, and store the image, render
 * rectangle and gamma factor through Resume. Resume also records the inputs that
 * IsCachedImageCurrent compares against. While _finishRunningComputation is set, asynchronous
 * requests return the cached image and synchronous ones wait for the job.
 * CancelAsynchronousRendering marks that job so its continuation drops the result, and lock(this)
 * guards the shared fields.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Media3D;
using log4net;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Tasks;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Image = VelnoLin.Tools.CppCliLib.Image2DUShortCli;
using Point = System.Windows.Point;

namespace Evvovik.Quatato.Visualization
{
	public partial class SceneModelVolume2DParallelProjection : SceneModelVolume2DProjection<Scene2DProjectionParallel>
	{
		/// <summary>
		/// The third item of the last stored projection result; it is set only in Resume.
		/// </summary>
		public double CurrentAdaptiveGammaFactor { get; private set; }


		#region Fields

		private static readonly ILog Logger = LogManager.GetLogger(typeof(SceneModelVolume2DParallelProjection));

		/// <summary>
		/// Starts as the unit square at the origin in the XY plane. It is replaced by each
		/// request's rectangle when a background job starts and by the result's rectangle when a
		/// result is stored.
		/// </summary>
		private OrientedRectangle _renderRectangle;

		/// <summary>
		/// Inputs that produced the image in m_Image, written by Resume; IsCachedImageCurrent
		/// compares the scene against them.
		/// </summary>
		private double _previousThickness;
		private OrientedPlane _previousEffectiveSlicePlane;
		private SceneExtent _previousSceneExtent;

		/// <summary>
		/// Used to check if a computation is currently running
		/// </summary>
		private Task _finishRunningComputation;

		/// <summary>
		/// The running computation whose result is dropped (see <see cref="CancelAsynchronousRendering"/>).
		/// </summary>
		private Task _cancelledComputation;

	    #endregion

		#region Constructor

		public SceneModelVolume2DParallelProjection(SceneModelConfig<Scene2DProjectionParallel> config, Domain.VolumeScan volume, Domain.ITransferFuncLutProvider<uint> transferFunction)
			: base(config, volume, transferFunction, 0.0)
	    {
			_renderRectangle = new OrientedRectangle
			{
				P = new Point3D(0, 0, 0),
				U = new Vector3D(1, 0, 0),
				V = new Vector3D(0, 1, 0)
			};
		}

		#endregion

		#region Overrides of SceneModel<Scene2DProjectionParallel>

		public override OrientedRectangle RenderRectangle
		{
			get { return _renderRectangle; }
		}

		public override Scene SceneBase
		{
			get
			{
				return Scene;
			}
		}
		
		#endregion

		//We need the following methods for the projection image:
		#region Projection-Image

		private Visualization.SceneModels.ParallelProjectionData CreateProjectionData()
		{
			// Steps: get the slice-to-world matrix, measure the ROI's cut in slice coordinates,
			// centre a rectangle of that size on the slice origin, build the box projection from
			// both, then sample it at the finest voxel spacing.
			Matrix3D sliceToWorldMatrix = Scene.EffectiveSlicePlane.GetToWorldTransformation();

			Size rectSize = GetSizeOfIntersectingRectangle(Scene.EffectiveSlicePlane);

			OrientedRectangle roiRectangle = CreateRoiRectangle(rectSize);

			Domain.ParallelProjection projection = BuildParallelProjection(sliceToWorldMatrix, roiRectangle, rectSize);

			SetSampling(ref projection, Volume.VoxelSize);

			return new Visualization.SceneModels.ParallelProjectionData(VolumeData, Scene.SceneExtent, Scene.EffectiveSlicePlane, Scene.Thickness, projection, roiRectangle, ProjectionTransferLut, FilterFunction);
		}

		protected override Image AsynchronousProjectionImageGeneration()
		{
			// Cleared at once; only a continuation that keeps its result, or the synchronous path,
			// sets it again.
			ImageCalculationCompleted = false;

			Task taskToWait;
			Image image;
			lock (this)
			{
				taskToWait = _finishRunningComputation;
				image = m_Image;
			}

			// A job is already running, so no second one starts; its continuation renders the
			// scene again when it finishes.
			if (taskToWait != null)
			{
				Logger.Debug("GetImage called while computation running, returning cached image");

				return image;
			}
			lock (this)
			{
				// The snapshot is taken under the lock, so the job works on fixed inputs even if
				// the scene changes meanwhile.
				var taskData = CreateProjectionData();

				// No cancellation token is passed, so the job always runs to the end; cancelling
				// only drops its result.
				var t = Task.Factory.StartNew(() => ComputeProjection(taskData), CancellationToken.None,TaskCreationOptions.DenyChildAttach, CustomTaskSchedulers.BelowNormalPriorityScheduler);

				VolumeAccessTasks.Instance.AddTask(t);

				// The assignment happens inside the lock that the continuation also takes, so the
				// continuation cannot read _finishRunningComputation before it holds this task.
				_finishRunningComputation = t.ContinueWith(previousTask =>
																	 {
																		 bool cancelled;
																		 // CancelAsynchronousRendering copies
																		 // _finishRunningComputation into
																		 // _cancelledComputation, so if the two are equal,
																		 // this job was cancelled.
																		 lock (this)
																		 {
																			 // A failed computation is dropped as a cancelled one is: its Result is not read and the image stays.
																			 cancelled = _cancelledComputation == _finishRunningComputation || previousTask.IsFaulted;
																			 if (!cancelled)
																				 Resume(taskData, previousTask.Result);

																			 // Clearing both fields lets the next asynchronous
																			 // request start a new job.
																			 _finishRunningComputation = null;
																			 _cancelledComputation = null;
																		 }

																		 if (cancelled)
																			 return;
																		 Scene.RenderScene();
																		 ImageCalculationCompleted = true;
																	 });
				// Until the job finishes, the render rectangle comes from the request snapshot
				// while m_Image is still the previous image.
				_renderRectangle = taskData.RenderRectangle;


				return m_Image;
			}
		}

		/// <summary>
		/// Drops the result of the running background computation: it neither replaces the image nor renders the
		/// scene again; the next image request starts a new one.
		/// </summary>
		public void CancelAsynchronousRendering()
		{
			lock (this)
			{
				// With no job running, this copies null and has no effect.
				_cancelledComputation = _finishRunningComputation;
			}
		}

		protected override Image SynchronousProjectionImageGeneration()
		{
			Task taskToWait;
			lock (this)
			{
				taskToWait = _finishRunningComputation;
			}

			if (taskToWait != null)
			{

				Logger.Debug("GetImage: ForceSynchronousUpdate while computation running, awaiting completion.");
				// Waits for the continuation, which clears the running-job fields before the
				// synchronous computation begins.
				taskToWait.Wait();
				Logger.Debug("GetImage: Computation completed, continuing forced synchronous update.");
			}

			//reset flag only now, else a call of  GetImage would launch a running calculation
			ForceSynchronousProjectionImageGeneration = false;

			Visualization.SceneModels.ParallelProjectionData taskData = CreateProjectionData();
			// Computed on the calling thread; Resume stores the result just as the asynchronous
			// path does.
			Resume(taskData, ComputeProjection(taskData));
			ImageCalculationCompleted = true;
			return m_Image;
		}

		protected override bool IsCachedImageCurrent()
		{
			// A null image is never current; thickness is compared with a tolerance, plane and
			// extent with Equals.
			return (m_Image != null) &&
				Scene.EffectiveSlicePlane.Equals(_previousEffectiveSlicePlane) &&
				QuatatoFloatingPointExtensions.AlmostEqual(Scene.Thickness, _previousThickness) &&
				Scene.SceneExtent.Equals(_previousSceneExtent);
		}

		private static void SetSampling(ref Domain.ParallelProjection projection, Size3D voxelSize)
		{
			// Example: a voxel size of 0.5 x 0.5 x 1.2 gives sampling 0.5 along U, V and W.
			var smallestDimension = Math.Min(voxelSize.Z, Math.Min(voxelSize.Y, voxelSize.X));
			projection.SamplingU = smallestDimension;
			projection.SamplingV = smallestDimension;
			projection.SamplingW = smallestDimension;
		}

		private Size GetSizeOfIntersectingRectangle(OrientedPlane slice)
		{
			//get intersectionpoints of roi with slice plane
			var intersectingPoints = Scene.SceneExtent.GetIntersectionPointsWithPlane(slice).Select(Scene.RegionOfInterest.CurrentTransform.Matrix.Transform);

			//get world to slice matrix to determine dimensions of rect
			Matrix3D worldToSliceMatrix = slice.GetToWorldTransformation();
			// Matrix3D is a struct, so Invert changes only this local copy and turns
			// slice-to-world into world-to-slice.
			worldToSliceMatrix.Invert();

			var rectPoints = intersectingPoints.Select(worldToSliceMatrix.Transform);

			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double maxX = double.MinValue;
			double maxY = double.MinValue;


			foreach (var rectPoint in rectPoints)
			{
				minX = Math.Min(minX, rectPoint.X);
				maxX = Math.Max(maxX, rectPoint.X);

				minY = Math.Min(minY, rectPoint.Y);
				maxY = Math.Max(maxY, rectPoint.Y);
			}
			// Example: slice-space points (-3,1), (5,1) and (5,4) give a size of 8 by 3; only the
			// extent is kept, not the offset.
			return new Size(maxX - minX, maxY - minY);
		}

		private static OrientedRectangle CreateRoiRectangle(Size size)
		{
			var roiRect = new OrientedRectangle();


			// Example: a size of 8 by 3 gives corner (-4,-1.5,0) with edges 8 and 3, centred on
			// the slice origin.
			roiRect.P = new Point3D(-size.Width / 2, -size.Height / 2, 0);
			roiRect.U = new Vector3D(size.Width, 0, 0);
			roiRect.V = new Vector3D(0, size.Height, 0);
			return roiRect;
		}

		private Domain.ParallelProjection BuildParallelProjection(Matrix3D sliceToWorldMatrix, OrientedRectangle roiRectangle, Size size)
		{
			//shift origin to back of rect
			roiRectangle.P = roiRectangle.P - new Vector3D(0, 0, Scene.Thickness / 2);
			// With P moved back by half the thickness, a box of depth Thickness that starts at P
			// is centred on the slice plane; a thickness of 10 spans -5 to +5 along slice Z.
			Matrix3D roiToSliceMatrix = roiRectangle.GetToWorldTransformation();

			// Append applies slice-to-world after ROI-to-slice, so the combined matrix maps box
			// coordinates straight to world coordinates.
			roiToSliceMatrix.Append(sliceToWorldMatrix);

			//create projection

			var roi = new VelnoLin.Tools.Domain.Core.BoxRoi(new Rect3D(new Point3D(), new Size3D(size.Width, size.Height, Scene.Thickness)), new VelnoLin.Tools.Domain.Core.Transformation
			{
				Matrix = roiToSliceMatrix
			});

			return new Domain.ParallelProjection(roi);
		}

		/// <summary>
		/// Stores inputs and outputs together, so IsCachedImageCurrent reports current only for the
		/// inputs that produced m_Image; the result items are image, render rectangle and gamma
		/// factor.
		/// </summary>
		private void Resume(Visualization.SceneModels.ParallelProjectionData projectionData, Tuple<Image,OrientedRectangle,double> result)
		{
			_previousThickness = projectionData.Thickness;
			_previousSceneExtent = projectionData.Extent;
			_previousEffectiveSlicePlane = projectionData.SlicePlane;
			m_Image = result.Item1;
			_renderRectangle = result.Item2;
			CurrentAdaptiveGammaFactor = result.Item3;
		}

		#endregion
	}
}
