/*
 * Turns the eight orientation commands into rotation changes on the bound view model. The static
 * constructor points the control at its default style, and the instance constructor binds every
 * orientation command to one handler. When one of these commands is executed and routed to this
 * control, the handler reads the rotation carried by the command and writes it to the view model's
 * Rotation property.
 */
using System.Windows;
using System.Windows.Input;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public class OrientationSelector3DAnnotationView : System.Windows.Controls.Control
    {

        static OrientationSelector3DAnnotationView()
        {
            // Lets a theme style keyed on this type supply the control's template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OrientationSelector3DAnnotationView), new FrameworkPropertyMetadata(typeof(OrientationSelector3DAnnotationView)));
        }


        public OrientationSelector3DAnnotationView()
        {
            CommandBindings.Add(new CommandBinding(OrientationCommands.Anterior, UpdateRotation));
            CommandBindings.Add(new CommandBinding(OrientationCommands.Inferior, UpdateRotation));
            CommandBindings.Add(new CommandBinding(OrientationCommands.Left45, UpdateRotation));
            CommandBindings.Add(new CommandBinding(OrientationCommands.Left90, UpdateRotation));
            CommandBindings.Add(new CommandBinding(OrientationCommands.Posterior, UpdateRotation));
            CommandBindings.Add(new CommandBinding(OrientationCommands.Right45, UpdateRotation));
            CommandBindings.Add(new CommandBinding(OrientationCommands.Right90, UpdateRotation));
            CommandBindings.Add(new CommandBinding(OrientationCommands.Superior, UpdateRotation));
        }

        private void UpdateRotation(object sender, ExecutedRoutedEventArgs e)
        {
            DataContext.InvokeIfTypeIs<OrientationSelector3DAnnotationViewModel>(model =>
            {
                e.Command.InvokeIfTypeIs<RoutedOrientationCommand>(orientationCommand =>
                {
                    // Copies the command's X, Y and Z into a new Rotation, so the model gets its
                    // own instance.
                    model.Rotation = new Rotation(orientationCommand.Rotation.X, orientationCommand.Rotation.Y, orientationCommand.Rotation.Z);
                });

            });
        }
    }

}
