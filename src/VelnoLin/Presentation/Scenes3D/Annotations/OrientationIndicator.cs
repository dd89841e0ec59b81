using System.Windows.Controls;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// The view of an orientation indicator view model (its DataContext), sized by the view model. Its art
    /// is missing: a blank placeholder.
    /// </summary>
    public class OrientationIndicator : UserControl
    {
    }
}
