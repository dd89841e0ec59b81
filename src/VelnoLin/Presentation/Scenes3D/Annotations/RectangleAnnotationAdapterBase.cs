/*
 * Base for rectangle annotation adapters: the constructor routes changes on the annotation model
 * to two abstract hooks that derived classes implement, so subclasses only redraw and never
 * subscribe to the model themselves.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Quatato.Utilities;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
  /// <summary>
  /// Adapter for a rectangle annotation
  /// </summary>
  public abstract class RectangleAnnotationAdapterBase : AnnotationAdapter<IRectangleAnnotationModel>
  {
    #region Abstracts

    protected abstract void UpdateStyle(Pen pen);
    /// <summary>
    /// Called when either the model's Rectangle or its Appearance property changes.
    /// </summary>
    protected abstract void UpdateRectangle();

    #endregion

    #region Init

    protected RectangleAnnotationAdapterBase(IRectangleAnnotationModel annotation, AnnotationAdapterDIArgs diArgs) : base(annotation, diArgs)
    {
      AttachChangeListener();
    }

    #endregion

    #region API

    public override void SetSelected(bool isSelected)
    {
    }

    #endregion

    #region Private

    private void AttachChangeListener()
    {
      Listener.Attach(Annotation,
        x => x.Rectangle,
        UpdateRectangle);

      Listener.Attach(Annotation,
        x => x.Appearance,
        UpdateRectangle);

      // Each Style change builds a new Pen from the model's current Color, Style and Thickness and
      // passes it to UpdateStyle.
      Listener.Attach(Annotation,
        x => x.Style,
        () => UpdateStyle(new Pen(Annotation.Color, Annotation.Style, Annotation.Thickness)));
    }

    #endregion
  }
}
