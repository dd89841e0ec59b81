using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
namespace VelnoLin.Presentation.Scenes3D.Annotations;
/// <summary>
/// Base class for all annotation adapters.
/// </summary>
public abstract class AnnotationAdapter<T> : IAnnotationAdapter<T>
    where T : class, IAnnotationModel
{
    #region fields

    /// <summary>
    /// Not set here; it keeps its default value until a caller assigns it.
    /// </summary>
    private Guid _guid;
    private readonly T _annotation;
    private readonly INotifyPropertyChangedListener _listener;

    #endregion

    #region c'tors and init

    /// <summary>
    /// Basic c'tor of an AnnotationAdapter for an annotation.
    /// </summary>
    /// <param name="annotation">The annotation to adapt.</param>
    protected AnnotationAdapter(T                        annotation,
                                AnnotationAdapterDIArgs diArgs)
    {
        _annotation = annotation;
        // Each adapter gets its own listener from the factory, so detaching in Deactivate only
        // drops this adapter's subscriptions.
        _listener = diArgs.NotifyPropertyChangedListenerFactory();
        // Runs inside the base constructor, so constructor bodies of derived classes have not run
        // yet when the handlers are registered.
        AttachChangeListener();
    }

    #endregion

    /// <summary>
    /// Gets or sets unique identifier of the scene visual.
    /// </summary>
    public Guid Guid
    {
        get => _guid;
        set => _guid = value;
    }

    /// <summary>
    /// The annotation to be adapted.
    /// </summary>
    public T Annotation => _annotation;

    /// <summary>
    /// Gets the property changed listener.
    /// </summary>
    public INotifyPropertyChangedListener Listener => _listener;

    /// <summary>
    /// This method is called when the user focuses on an annotation in the UI.
    /// Derived classes can override this method in order to react to this event.
    /// </summary>
    public virtual void FocusAnnotation()
    {
        // intentionally left empty
    }

    /// <summary>
    /// Called when this adapter is set to inactive.
    /// </summary>
    public void Deactivate()
    {
        // Derived cleanup runs first, while the listener is still attached to the annotation.
        OnDeactivateOverride();

        // A null annotation was never attached, so it is not detached either.
        Annotation.InvokeOnInstanceIfNotNull(i =>
        {
            Listener.Detach(Annotation);
        });
    }

    /// <summary>
    /// This method is called when this adapter is deactivated.
    /// Derived classes should do cleanup stuff that needs to be done because of deactivate.
    /// </summary>
    public virtual void OnDeactivateOverride()
    {
        // intentially left empty.
    }

    private void AttachChangeListener()
    {
        Annotation.InvokeOnInstanceIfNotNull(annotation =>
        {
            // The scene visibility is the inverse of IsHidden.
            Listener.Attach(annotation, x => x.IsHidden,
                            () => SetVisibility(!annotation.IsHidden));
            Listener.Attach(annotation, x => x.IsSelected,
                            () => SetSelected(annotation.IsSelected));
            // Called on every IsFocused change, whether the flag turns true or false.
            Listener.Attach(annotation, x => x.IsFocused,
                            FocusAnnotation);
        });
    }


    public abstract void SetVisibility(bool visibility);
    public abstract void SetSelected(bool isSelected);
}
