/*
 * Shows the Content element as an adorner over the attached element, added to that element's
 * adorner layer. ApplyAdorner runs on attach and again on each Loaded event, because the layer can
 * be missing before the element is in a visual tree; the _host check keeps it to one adorner.
 * Detaching removes the adorner and clears the stored layer.
 */
namespace VelnoLin.Presentation.Controls.Behaviours
{
  using Adorner;
  using System.Windows;
  using System.Windows.Documents;
  using System.Windows.Interactivity;
  using System.Windows.Markup;

  [ContentProperty("Content")]
  public class ApplyAdornerBehaviour : Behavior<FrameworkElement>
  {
    private AdornerLayer? _layer;
    private HostingAdorner? _host;
    private FrameworkElement? _content;
    public FrameworkElement? Content { get => _content; set => _content = value; }

    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.Loaded += OnAssociatedObjectLoaded;
      ApplyAdorner();
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();
      RemoveAdorner();
      AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
    }

    private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs eventArgs)
    {
      ApplyAdorner();
    }

    private void ApplyAdorner()
    {
      if (_host != null)
      {
        return;
      }

      _layer = AdornerLayer.GetAdornerLayer(AssociatedObject);

      // Without a layer nothing is added, and the next Loaded event tries again.
      if (_layer == null) return;

      // Content is read only here, so setting it later does not change an adorner that is already
      // shown.
      _host = new HostingAdorner(AssociatedObject)
      {
        Child = Content,
      };
      _layer.Add(_host);
    }

    private void RemoveAdorner()
    {
      if (_host == null)
        return;

      var layer = _layer;
      if (layer != null)
        layer.Remove(_host);

      _host = null;

      _layer = null;
    }
  }
}
