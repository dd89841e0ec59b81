using System;
using System.Windows.Controls;
using VelnoLin.Presentation.Controls;

namespace Evvovik.Api.Common.V2.UiControls
{
  /// <summary>
  /// An accordion in the look of the application for a module's views. Its inner accordion comes
  /// from InnerControlFactory, which the application sets when it starts; each control made later
  /// holds a new one.
  /// </summary>
  public class AccordionControl : ContentControl
  {
    public static Func<Accordion> InnerControlFactory { get; set; }

    public AccordionControl()
    {
      this.Accordion = InnerControlFactory?.Invoke() ?? new Accordion();
      this.Content = this.Accordion;
    }

    public Accordion Accordion { get; private set; }
  }
}
