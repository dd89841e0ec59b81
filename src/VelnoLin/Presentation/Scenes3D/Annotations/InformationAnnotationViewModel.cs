/*
 * Reports the annotation Type as the interned localized string looked up on each read of Type.
 */
using VelnoLin.Presentation.Scenes3D.Resources;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public class InformationAnnotationViewModel : Visual3DAnnotationViewModel
    {
        public override string Type => string.Intern(Strings.Get("Annotations_InformationAnnotation"));
    }
}
