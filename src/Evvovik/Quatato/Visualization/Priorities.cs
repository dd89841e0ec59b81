namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// Process-wide precedence maps, one for interactors and one for renderers.
  /// </summary>
  public class Priorities
  {
    public static PriorityMap Interactors { get; private set; }
    public static PriorityMap Renderers { get; private set; }
    
    static Priorities()
    {
      Interactors = new PriorityMap();
      Renderers = new PriorityMap();
      // A higher priority sorts first (PrioritizedPromotableItem.CompareTo): its renderer is drawn beneath the lower ones
      // and its interactor is asked before them. Each chain starts at 0: the renderers with the focus point on top, down
      // to the pictures; the interactors with the one asked last, up to the measurements'.
      Renderers.InsertNew(typeof(SceneModelFocusPointInteraction), typeof(SceneModelFocusPoint),
        typeof(SceneModelPointBasedMeasurement2DSlice), typeof(SceneModelLineStrip), typeof(SceneModelFreeText), typeof(SceneModelFreeHandScene2D), typeof(SceneModelFreeHand3D),
        typeof(SceneModelSceneRadius), typeof(SceneModelLines<Scene3D, Line3D>), typeof(SceneModelLines<Scene2D, Line3D>), typeof(SceneModelBoundingBox), typeof(SceneModelClippingPlane),
        typeof(SceneModelVolumeRayCasting), typeof(SceneModelVolume3D), typeof(SceneModelParallelProjectionOffscreen), typeof(SceneModelSplineProjectionOffscreen),
        typeof(SceneModelVolume2DParallelProjection), typeof(SceneModelVolume2DSplineProjection), typeof(SceneModelBmp));
      Renderers.GenerateDictionary();
      Interactors.InsertNew(typeof(SceneModels.SceneModelFocusPointPanoramaJumper), typeof(SceneModelPanInteractor), typeof(SceneModelSelection),
        typeof(SceneModelClippingPlane), typeof(SceneModelFocusPointInteraction), typeof(SceneModelPointBasedMeasurement2DSlice));
      Interactors.GenerateDictionary();
    }
  }
}
