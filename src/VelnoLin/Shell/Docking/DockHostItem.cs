/*
 * A button standing for one dockable item inside a DockHost, whose Content is expected to be an
 * IDockModel. Clicks, focus and hover become DockHost calls that make the model the CurrentItem,
 * hide or keep open an auto-hidden view, or dock it. A class-level Click handler sends clicks from
 * the template's pin button to OnClicked, which docks an auto-hidden view and raises
 * FloatingPanel.DockedEvent. OnApplyTemplate attaches the double-click and Unloaded handlers,
 * unloading drops them, and a one-shot Loaded handler restores them.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Layout;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace VelnoLin.Shell.Docking
{
  [TemplatePart(Name = "PART_PinButton", Type = typeof(ButtonBase))]
  public class DockHostItem : Button
  {
    public static readonly DependencyProperty DockProperty = DependencyProperty.Register("Dock", typeof(Dock), typeof(DockHostItem), new PropertyMetadata((object) Dock.Left));
    /// <summary>
    /// When the template has no PART_PinButton this holds a detached new Button, so it is not null
    /// after OnApplyTemplate but cannot be a click's original source, and OnClicked then does
    /// nothing.
    /// </summary>
    private ButtonBase PinButton;

    public Dock Dock
    {
      get
      {
        return (Dock) this.GetValue(DockHostItem.DockProperty);
      }
      set
      {
        this.SetValue(DockHostItem.DockProperty, (object) value);
      }
    }

    /// <summary>
    /// Searched afresh on every access by walking up the visual tree, so it is null while the item
    /// sits outside a DockHost; members that check for null skip their work then.
    /// </summary>
    public DockHost DockHost
    {
      get
      {
        return VisualTreeTools.FindParent<DockHost>((DependencyObject) this);
      }
    }

    /// <summary>
    /// Registered once for every instance; it receives the item's own Click and the pin button's
    /// Click as it bubbles up through the template.
    /// </summary>
    static DockHostItem()
    {
      EventManager.RegisterClassHandler(typeof(DockHostItem), ButtonBase.ClickEvent, new RoutedEventHandler(DockHostItem.HandleClickEvent));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      ButtonBase buttonBase = this.GetTemplateChild("PART_PinButton") as ButtonBase;
      // Each handler is removed before it is added, so applying the template again does not
      // subscribe it twice.
      this.PinButton = buttonBase ?? ((ButtonBase) new Button());
      ((Control) this).MouseDoubleClick -= new MouseButtonEventHandler(this.HandleMouseDoubleClick);
      ((FrameworkElement) this).Unloaded -= new RoutedEventHandler(this.HandleUnloaded);
      ((Control) this).MouseDoubleClick += new MouseButtonEventHandler(this.HandleMouseDoubleClick);
      ((FrameworkElement) this).Unloaded += new RoutedEventHandler(this.HandleUnloaded);
    }

    protected override void OnClick()
    {
      base.OnClick();
      IDockModel content = ((ContentControl) this).Content as IDockModel;
      if (content == null)
        return;
      // A model whose content is not showing, or one that is docked, becomes current; a model that
      // is showing but undocked is hidden instead, so a second click closes a popped-out view.
      if (!content.IsContentVisible || content.IsDocked)
      {
        this.DockHost.CurrentItem = content;
      }
      else
      {
        this.DockHost.HideAutoHiddenView(content, false);
      }
    }

    protected override void OnGotFocus(RoutedEventArgs args)
    {
      base.OnGotFocus(args);
      // Marked handled before the content check, so the focus event stops here even when Content
      // is not an IDockModel.
      args.Handled = true;
      IDockModel dockModel = ((ContentControl) this).Content as IDockModel;
      if (dockModel == null)
        return;
      this.DockHost.CurrentItem = dockModel;
    }

    protected override void OnMouseLeave(MouseEventArgs args)
    {
      base.OnMouseLeave(args);
      DockModel content = ((ContentControl) this).Content as DockModel;
      // Only DockModel content is hidden on leave, and only while its content is visible; the
      // second argument is true here and false on click, which appears to select delayed versus
      // immediate hiding.
      if (this.DockHost == null || content == null || !content.IsContentVisible)
        return;
      args.Handled = true;
      this.DockHost.HideAutoHiddenView(content, true);
    }

    protected override void OnMouseEnter(MouseEventArgs args)
    {
      base.OnMouseEnter(args);
      args.Handled = true;
      DockHost dockHost = this.DockHost;
      // Compares DataContext, not Content, with the host's CurrentItem; only the current item's
      // hover cancels a pending close.
      if (dockHost == null || dockHost.CurrentItem != ((FrameworkElement) this).DataContext)
        return;
      this.DockHost.CancelClosing();
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs args)
    {
      base.OnMouseLeftButtonDown(args);
    }

    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs args)
    {
      base.OnPreviewMouseLeftButtonDown(args);
      // Presses over the pin button are left alone so the pin button's own Click can follow.
      if (this.PinButton != null && this.PinButton.IsMouseOver)
        return;
      // A second press (ClickCount 2) is left to HandleMouseDoubleClick, and items not yet shown
      // or without content are skipped.
      if (args.ClickCount > 1 || PresentationSource.FromVisual(this) == null || !this.HasContent)
        return;
      IDockModel content = ((ContentControl) this).Content as IDockModel;
      // Focus is taken only for an item that is neither focused nor already current; OnGotFocus
      // then sets CurrentItem.
      if (content == null || ((UIElement) this).IsFocused || this.DockHost.CurrentItem == content)
        return;
      ((UIElement) this).Focus();
      args.Handled = true;
    }

    private void HandleMouseDoubleClick(object sender, MouseButtonEventArgs eventArgs)
    {
      IDockModel content = ((ContentControl) this).Content as IDockModel;
      if (content == null || this.DockHost == null)
        return;
      // Floating views are ignored; an AutoHidden view is docked and hidden with false, while any
      // other state, or a null View, is docked and hidden with true.
      IDockAbleViewCharacteristics viewCharacteristics = content.View;
      if (viewCharacteristics != null)
      {
        if (viewCharacteristics.CurrentState == DockAbleViewState.Floating)
          return;
        if (viewCharacteristics.CurrentState == DockAbleViewState.AutoHidden)
        {
          viewCharacteristics.CurrentState = DockAbleViewState.Docked;
          this.DockHost.DockWindow(content);
          this.DockHost.HideAutoHiddenView(content, false);
          eventArgs.Handled = true;
          return;
        }
        viewCharacteristics.CurrentState = DockAbleViewState.Docked;
      }
      this.DockHost.DockWindow(content);
      this.DockHost.HideAutoHiddenView(content, true);
    }

    private void HandleUnloaded(object sender, RoutedEventArgs routedEventArgs)
    {
      // Paired with the detach in OnApplyTemplate; a later load or template application reattaches
      // both handlers.
      this.MouseDoubleClick -= new MouseButtonEventHandler(this.HandleMouseDoubleClick);
      this.Unloaded -= new RoutedEventHandler(this.HandleUnloaded);
      this.Loaded -= new RoutedEventHandler(this.HandleLoaded);
      this.Loaded += new RoutedEventHandler(this.HandleLoaded);
    }

    private void HandleLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
      // Runs once per load, removing itself, then repeats the detach-then-attach pairing used in
      // OnApplyTemplate.
      this.Loaded -= new RoutedEventHandler(this.HandleLoaded);
      this.MouseDoubleClick -= new MouseButtonEventHandler(this.HandleMouseDoubleClick);
      this.Unloaded -= new RoutedEventHandler(this.HandleUnloaded);
      this.MouseDoubleClick += new MouseButtonEventHandler(this.HandleMouseDoubleClick);
      this.Unloaded += new RoutedEventHandler(this.HandleUnloaded);
    }

    private static void HandleClickEvent(object sender, object args)
    {
      DockHostItem dockHostItem = sender as DockHostItem;
      if (dockHostItem == null)
        return;
      dockHostItem.OnClicked((RoutedEventArgs) args);
    }

    private void OnClicked(RoutedEventArgs args)
    {
      // Clicks on the item itself end here; OnClick handles those.
      if (args.OriginalSource != this.PinButton)
        return;
      IDockModel content = ((ContentControl) this).Content as IDockModel;
      if (content == null || this.DockHost == null)
        return;
      IDockAbleViewCharacteristics view = content.View;
      if (view != null && view.CurrentState == DockAbleViewState.AutoHidden)
      {
        view.CurrentState = DockAbleViewState.Docked;
        this.DockHost.DockWindow(content);
      }
      args.Handled = true;
      // Raised from this item whether or not the view was AutoHidden, including when View is null.
      RoutedEventArgs newEvent = new RoutedEventArgs(FloatingPanel.DockedEvent, (object) this);
      this.RaiseEvent(newEvent);
    }
  }
}
