using System.Windows;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public enum HitTestMode
    {
        //Somethimes, you cannot directly use the X and Y coordinates to hit the UI element because the UI element is curved.
        //In this case, you can select a value on z axis, and calculate the X and Y coordinates to do a 2D hit point test.
        HitTestWithRay,
      
        HitTestWithPoint
    }

	public interface IHitTestPoint2D
	{
		/// <summary>
		/// tolerance widens the hit area around the model, in the same units as point.
		/// </summary>
		bool HitTest(Point point, double tolerance);
	}

	/// <summary>
	/// The model is the object that will be render in the RenderDevice.
	/// </summary>
	public interface ISelectableSceneModel : IHitTestPoint2D
	{
		/// <summary>
		/// The domain object this model shows, returned to the caller when a hit test selects it.
		/// </summary>
		object TargetDomainObject { get; }
	}
}
