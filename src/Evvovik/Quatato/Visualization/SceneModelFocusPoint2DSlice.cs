/*
 * A scene model for a 2D slice that can scroll along the projection plane's normal and jump
 * straight to a point. Scrolling first tests a shifted copy of the plane against the scene extent
 * and only passes the delta on to the scene when that plane still cuts it. Activation registers a
 * scroll interactor bound to this model.
 */
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
	public class SceneModelFocusPoint2DSlice : SceneModel<Scene2DSlice>
	{
		#region Constructor

		public SceneModelFocusPoint2DSlice(SceneModelConfig<Scene2DSlice> config) : base(config) { }
	
		#endregion

	    public virtual void ScrollBy(double delta)
		{
			//create translation
			Vector3D translation = delta * Scene.ProjectionPlane.DirN;

			//translate orientedplane
			OrientedPlane translatedPlane = Scene.ProjectionPlane;
			translatedPlane.P += translation;
			
			//test if translated plane intersects with roi
			if (Scene.SceneExtent.GetIntersectionPointsWithPlane(translatedPlane).Count != 0)
			{
				// Scrolling stops once the shifted plane no longer cuts the scene extent; the
				// delta is passed on as the Z component of the position change.
				Scene.RoiPositionDeltaFunction(new Vector3D(0, 0, delta), InteractionStateEnum.Moving);
			}
		}

		public void Jump(Point3D targetPoint)
		{
			Scene.ChangePosition(targetPoint);
		}
		#region Overrides of SceneModel

	    protected override void OnActivate()
		{
			AddInteractor(new InteractorScroll(new PriorityInfo(0.5),this));
		}
		
		#endregion
	}
}
