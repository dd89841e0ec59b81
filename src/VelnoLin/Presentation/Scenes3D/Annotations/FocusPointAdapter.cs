/*
 * Connects a focus-point annotation model to two scene models drawn in a 2D slice scene: a cross
 * and an interaction line. The constructor creates and activates both, subscribes to model
 * changes, and then pushes the initial appearance, visibility and position. Each change handler
 * writes into one or both scene models and asks the scene to re-render. The last mapped appearance
 * is kept in a field so that showing the annotation again restores it. Deactivation releases both
 * scene models before the base class runs its own deactivation.
 */
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.SceneModels;

namespace VelnoLin.Presentation.Scenes3D.Annotations;

public sealed class FocusPointAdapter : AnnotationAdapter<IFocusPointAnnotationModel>, IFocusPointAdapter
{
    /// <summary>
    /// Shared by every setter and listener, each of which calls RenderScene after changing a scene
    /// model.
    /// </summary>
    private readonly Scene2DSlice _scene;
    private SceneModelFocusPoint _focusPointCrossSceneModel;
    private SceneModelFocusPointInteraction _focusPointInteractorSceneModel;
    /// <summary>
    /// Holds the last recognised appearance; SetVisibility reads it when showing the annotation
    /// again.
    /// </summary>
    private SceneModelFocusPointVisibility _currentAppearance;

    public FocusPointAdapter(
        Scene2DSlice scene,
        IFocusPointAnnotationModel focusPointAnnotationModel,
        AnnotationAdapterDIArgs annotationAdapterDIArgs) : base(focusPointAnnotationModel, annotationAdapterDIArgs)
    {
        _scene = scene;

        // Must come first: the listeners and the setters below all dereference the two scene model
        // fields.
        PrepareFocusPointSceneModels(scene, focusPointAnnotationModel);
        AttachChangeListener();
        // Runs before SetVisibility because SetVisibility reads _currentAppearance, which this
        // call sets.
        SetAppearance(focusPointAnnotationModel.Appearance);
        SetVisibility(!focusPointAnnotationModel.IsHidden);
        SetSelected(focusPointAnnotationModel.IsSelected);
        UpdateSceneModelFocusPoint(focusPointAnnotationModel);
    }

    /// <inheritdoc />
    public Color LineColor
    {
        get => _focusPointCrossSceneModel.FocusPointColor;
        set
        {
            _focusPointCrossSceneModel.FocusPointColor = value;
            _scene.RenderScene();
        }
    }

    /// <inheritdoc />
    public void SetAppearance(FocusPointAppearance focusPointAppearance)
    {
        // An enum value outside the three mapped cases keeps the previous appearance instead of
        // failing.
        _currentAppearance = focusPointAppearance switch
        {
            FocusPointAppearance.InteractorLineOnly => SceneModelFocusPointVisibility.InteractionVisible,
            FocusPointAppearance.FocusPointOnly => SceneModelFocusPointVisibility.FocusPointVisible,
            FocusPointAppearance.Visible => SceneModelFocusPointVisibility.Visible,
            _ => _currentAppearance
        };

        _focusPointCrossSceneModel.Visibility = _currentAppearance;
        _focusPointInteractorSceneModel.Visibility = _currentAppearance;
        _scene.RenderScene();
    }

    /// <inheritdoc />
    public override void SetVisibility(bool visibility)
    {
        // Only the cross is set to None when hiding; the interactor line below always takes the
        // current appearance, whatever the flag.
        var newVisibility = visibility
            ? _currentAppearance
            : SceneModelFocusPointVisibility.None;

        _focusPointCrossSceneModel.Visibility = newVisibility;
        _focusPointInteractorSceneModel.Visibility = _currentAppearance;
        _scene.RenderScene();
    }

    /// <inheritdoc />
    public override void SetSelected(bool isSelected)
    {
    }

    /// <inheritdoc />
    public override void OnDeactivateOverride()
    {
        // Both scene models are deactivated before the base class, matching the activation in
        // PrepareFocusPointSceneModels.
        _focusPointCrossSceneModel.Deactivate();
        _focusPointInteractorSceneModel.Deactivate();
        base.OnDeactivateOverride();
    }

    private void AttachChangeListener()
    {
        // Each handler reads the fresh value from Annotation instead of taking it from the change
        // event.
        Listener.Attach(Annotation, x => x.Appearance, () => { SetAppearance(Annotation.Appearance); });
        Listener.Attach(Annotation, x => x.Color, () => { LineColor = Annotation.Color; });
        // The cast requires the annotated object to implement IMediaFrameModel, or it throws when
        // the listener is attached.
        Listener.Attach((IMediaFrameModel)Annotation.AnnotatedObject, x => x.FocusPoint, () => { UpdateSceneModelFocusPoint(Annotation); });
        Listener.Attach(Annotation, x => x.FocusPointLineThickness, () =>
        {
            // The line-thickness value goes only to the cross; the next listener handles the
            // interactor thickness separately.
            _focusPointCrossSceneModel.FocusPointLineThickness = Annotation.FocusPointLineThickness;
            _scene.RenderScene();
        });
        Listener.Attach(Annotation, x => x.FocusPointInteractorLineThickness, () =>
        {
            _focusPointInteractorSceneModel.LineThickness = Annotation.FocusPointInteractorLineThickness;
            _scene.RenderScene();
        });
    }

    private void UpdateSceneModelFocusPoint(IFocusPointAnnotationModel focusPointAnnotationModel)
    {
        // The annotated object must be an IMediaFrameVolSliceProjection; otherwise `as` yields
        // null and the next line throws.
        var frameVolSliceProjection = focusPointAnnotationModel.AnnotatedObject as IMediaFrameVolSliceProjection;

        var sliceToWorldTransformation = frameVolSliceProjection.EffectiveSlice.GetToWorldTransformation();
        // After inversion the matrix maps world coordinates into slice coordinates, and the focus
        // point is passed through it.
        sliceToWorldTransformation.Invert();
        
        var worldFocusPoint = sliceToWorldTransformation.Transform(focusPointAnnotationModel.AnnotatedObject.FocusPoint.Position);

        _focusPointCrossSceneModel.Position = worldFocusPoint;
        // The model's alpha is ignored and forced to 255, so a colour with alpha 128 is still
        // drawn fully opaque.
        _focusPointCrossSceneModel.HorizontalAxisColor = new ArgbColor(255,
            focusPointAnnotationModel.HorizontalAxisColor.R, focusPointAnnotationModel.HorizontalAxisColor.G,
            focusPointAnnotationModel.HorizontalAxisColor.B);
        _focusPointCrossSceneModel.VerticalAxisColor = new ArgbColor(255,
            focusPointAnnotationModel.VerticalAxisColor.R, focusPointAnnotationModel.VerticalAxisColor.G,
            focusPointAnnotationModel.VerticalAxisColor.B);

        // The interactor gets the same position and axis colours as the cross, so the two always
        // line up.
        _focusPointInteractorSceneModel.Position = worldFocusPoint;

        _focusPointInteractorSceneModel.HorizontalAxisColor = new ArgbColor(255,
            focusPointAnnotationModel.HorizontalAxisColor.R, focusPointAnnotationModel.HorizontalAxisColor.G,
            focusPointAnnotationModel.HorizontalAxisColor.B);
        _focusPointInteractorSceneModel.VerticalAxisColor = new ArgbColor(255,
            focusPointAnnotationModel.VerticalAxisColor.R, focusPointAnnotationModel.VerticalAxisColor.G,
            focusPointAnnotationModel.VerticalAxisColor.B);
    }

    private void PrepareFocusPointSceneModels(Scene2DSlice scene, IFocusPointAnnotationModel focusPointAnnotationModel)
    {
        // The two configs differ only in their scene type parameter and in which line thickness
        // they take from the model.
        _focusPointCrossSceneModel = new SceneModelFocusPoint(new SceneModelFocusPointConfig<Scene2D>(
            scene,
            focusPointAnnotationModel.IsHorizontalAxisInteractionEnabled,
            focusPointAnnotationModel.IsVerticalAxisInteractionEnabled,
            focusPointAnnotationModel.IsEndoModusSliceRotationEnabled,
            focusPointAnnotationModel.IsFocusPointDeactivated,
            focusPointAnnotationModel.FocusPointLineCenterOffset,
            focusPointAnnotationModel.FocusPointInteractionLineMaxLength,
            focusPointAnnotationModel.FocusPointLineThickness
        ))
        {
            IsVisible = !focusPointAnnotationModel.IsHidden
        };

        // Each scene model is activated right after it is built; OnDeactivateOverride reverses
        // this for both.
        _focusPointCrossSceneModel.Activate();

        _focusPointInteractorSceneModel = new SceneModelFocusPointInteraction(new SceneModelFocusPointConfig<Scene2DSlice>(
            scene,
            focusPointAnnotationModel.IsHorizontalAxisInteractionEnabled,
            focusPointAnnotationModel.IsVerticalAxisInteractionEnabled,
            focusPointAnnotationModel.IsEndoModusSliceRotationEnabled,
            focusPointAnnotationModel.IsFocusPointDeactivated,
            focusPointAnnotationModel.FocusPointLineCenterOffset,
            focusPointAnnotationModel.FocusPointInteractionLineMaxLength,
            focusPointAnnotationModel.FocusPointInteractorLineThickness
        ))
        {
            IsVisible = !focusPointAnnotationModel.IsHidden
        };

        _focusPointInteractorSceneModel.Activate();
    }
}
