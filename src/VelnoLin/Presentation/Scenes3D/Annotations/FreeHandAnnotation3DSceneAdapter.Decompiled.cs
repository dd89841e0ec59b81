using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using Evvovik.Quatato.Visualization.SceneModels;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
  public sealed partial class FreeHandAnnotation3DSceneAdapter : AnnotationAdapter<IFreeHandAnnotationModel>
  {
    public override void SetVisibility(bool visibility)
    {
      this._sceneModel.IsVisible = visibility;
      // The scene is re-rendered so the visibility change shows at once.
      this._scene.RenderScene();
    }

    public override void SetSelected(bool isSelected)
    {
    }

    public override void OnDeactivateOverride()
    {
      // The scene model is deactivated before the base deactivation runs.
      this._sceneModel.Deactivate();
      base.OnDeactivateOverride();
    }

    private void AttachChangeListener()
    {
      var parameter = Expression.Parameter(typeof(IFreeHandAnnotationModel), "x");
      // The property getter is resolved from IAnchoredAnnotationModel and built as an expression
      // tree, so the listener fires whenever MediaAnchors changes and rebuilds every point.
      Listener.Attach(Annotation, Expression.Lambda<Func<IFreeHandAnnotationModel, IBulkChangeCapableList<MediaAnchor>>>(Expression.Property(parameter, typeof(IAnchoredAnnotationModel).GetMethod("get_MediaAnchors", new Type[] { })), parameter), (Action)(() => this.UpdatePoints()));
    }

    private void UpdatePoints()
    {
      // Points is replaced with a new list copied from all anchor positions, so it always holds
      // the full current set; an empty anchor list leaves an empty line.
      this._sceneModel.Points = (IList<System.Windows.Media.Media3D.Point3D>) Enumerable.Select<MediaAnchor, System.Windows.Media.Media3D.Point3D>((IEnumerable<MediaAnchor>) ((IAnchoredAnnotationModel) this.Annotation).MediaAnchors, (Func<MediaAnchor, System.Windows.Media.Media3D.Point3D>) (anchor => anchor.Position)).ToList<System.Windows.Media.Media3D.Point3D>();
      this._scene.RenderScene();
    }
  }
}
