/*
 * Picks an annotation adapter from the injected registrations: the first registration that reports
 * it can handle a model builds that model's adapter. CanCreateAdapterFor is the check, and Create
 * relies on it before building.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Tools.Exceptions;

using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    public class AnnotationAdapterFactory : IAnnotationAdapterFactory
    {
        private readonly IEnumerable<AnnotationAdapterRegistration> _adapterRegistrations;

        public AnnotationAdapterFactory(IEnumerable<AnnotationAdapterRegistration> adapterRegistrations)
        {
            _adapterRegistrations = adapterRegistrations;
        }

        /// <summary>
        /// True if at least one registration accepts the model. An empty registration list gives
        /// false.
        /// </summary>
        public bool CanCreateAdapterFor(IAnnotationModel annotationModel)
        {
            return _adapterRegistrations.Any(annotationAdapterRegistration => annotationAdapterRegistration.CanCreateAdapterFor(annotationModel));
        }

        public IAnnotationAdapter<IAnnotationModel> Create(IAnnotationModel annotationModel)
        {
            // An unsupported model fails here with a descriptive exception. Without this check,
            // First would throw a generic InvalidOperationException instead.
            if (!CanCreateAdapterFor(annotationModel))
                throw new FenterixNotSupportedException("Cannot map annotation model to adapter.");

            // When several registrations accept the same model, registration order decides which
            // one wins.
            return _adapterRegistrations.First(x => x.CanCreateAdapterFor(annotationModel)).Create(annotationModel);
        }
    }
}
