/*
 * Label text, unit text and an optional 3D relative position for an annotation, with
 * property-change notification.
 */
using System.ComponentModel;
using System.Windows.Media.Media3D;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IAnnotationLabelModel : INotifyPropertyChanged
    {
        Point3D? RelativePostion { get; set; }

        string Text { get; set; }

        string UnitText { get; set; }
    }
}
