using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
namespace VelnoLin.Presentation.Scenes3D.Annotations;
/// <summary>
/// Collects all the information needed to register an annotation adapter for given annotation model in the annotation service.
/// </summary>
public class AnnotationAdapterRegistration
{
    /// <summary>
    /// Creates a new instance of <see cref="AnnotationAdapterRegistration"/> for given annotation model.
    /// </summary>
    /// <typeparam name="T">The type of the annotation model.</typeparam>
    /// <param name="factory">A method that creates an adapter of the given type for a given annotation model of the related type.</param>
    /// <param name="canCreateAdapter">A method which determines weather an adapter can be created for the given model.</param>
    /// <returns>A new <see cref="AnnotationAdapterRegistration"/></returns>
    public static AnnotationAdapterRegistration Create<T>(Func<T, IAnnotationAdapter<IAnnotationModel>> factory, Func<IAnnotationModel, bool> canCreateAdapter = null) where T : IAnnotationModel
    {
        // The typed factory is wrapped behind a cast to T. Create reaches this cast only after
        // CanCreateAdapterFor has confirmed that the model is a T. Calling the wrapped delegate
        // with any other model would throw InvalidCastException.
        return new AnnotationAdapterRegistration(typeof(T), i => factory((T)i), canCreateAdapter);
    }

    // ------------------------
    // private fields and c'tor
    // ------------------------

    private readonly Type _annotationModelType;
    private readonly Func<IAnnotationModel, IAnnotationAdapter<IAnnotationModel>> _factory;
    private readonly Func<IAnnotationModel, bool> _canCreateAdapter;

    /// <summary>
    /// Private, so every registration is built through Create&lt;T&gt; and its factory always
    /// carries the matching cast.
    /// </summary>
    private AnnotationAdapterRegistration(Type annotationModelType,
                                          Func<IAnnotationModel, IAnnotationAdapter<IAnnotationModel>> factory,
                                          Func<IAnnotationModel, bool> canCreateAdapter)
    {
        _annotationModelType = annotationModelType;
        _factory = factory;
        _canCreateAdapter = canCreateAdapter;
    }

    /// <summary>
    /// Determines weather an adapter can be created for the given model.
    /// </summary>
    /// <param name="annotationModel">The model to check.</param>
    /// <returns>True if an adapter can be created; false otherwise.</returns>
    public bool CanCreateAdapterFor(IAnnotationModel annotationModel)
    {
        // The type test runs first, so the optional predicate only ever sees models of the
        // registered type. A null model fails IsInstanceOfType and returns false. A null predicate
        // accepts every model of that type.
        return _annotationModelType.IsInstanceOfType(annotationModel)
               && (_canCreateAdapter == null || _canCreateAdapter(annotationModel));
    }

    /// <summary>
    /// Creates an adapter for given annotation model.
    /// </summary>
    /// <param name="annotationModel">The annotation model an adapter should be created for.</param>
    /// <returns>A new <see cref="IAnnotationAdapter{T}">annotation adapter</see> for the given annotation model.</returns>
    /// <exception cref="Exception">Thrown in case that no adapter can be created for <paramref name="annotationModel"/> by this <see cref="AnnotationAdapterRegistration"/> instance.</exception>
    public IAnnotationAdapter<IAnnotationModel> Create(IAnnotationModel annotationModel)
    {
        // Null or mismatched models, and models the predicate rejects, throw here instead of
        // reaching the factory cast.
        if (!CanCreateAdapterFor(annotationModel))
            throw new Exception("The given annotation model does not match the adapter type.");

        return _factory(annotationModel);
    }
}
