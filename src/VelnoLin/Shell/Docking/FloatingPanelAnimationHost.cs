using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace VelnoLin.Shell.Docking
{
  /// <summary>
  /// A simple control that mediates the animations of a section moving into the FloatingPanel.
  /// </summary>
  [TemplatePart(Name = "PART_Transformation", Type = typeof(TranslateTransform))]
  [TemplatePart(Name = "PART_Chrome", Type = typeof(Panel))]
  [TemplatePart(Name = "PART_ContentHost", Type = typeof(ContentPresenter))]
  public class FloatingPanelAnimationHost : ContentControl
  {
    #region Private Members

    /// <summary>
    /// The animation that is currently playing that opens or closes the FloatingPanel.
    /// </summary>
    private Storyboard animation;

    /// <summary>
    /// The visual element that wraps the <see cref="FloatingPanelAnimationHost"/>, and serves as the chrome and background  of the FloatingPanel.
    /// </summary>
    private Panel chrome;

    /// <summary>
    /// The presenter that is used to present the content that the FloatingPanel is contextual to.
    /// </summary>
    private ContentPresenter contentHost;

    /// <summary>
    /// The transformation that is used to move the  <see cref="Chrome"/> element toward and away from the viewport.
    /// </summary>
    private TranslateTransform transformation;

    /// <summary>
    /// A value indicating whether the FloatingPanel is currently open.
    /// </summary>
    private bool isOpen;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the visual element that wraps the <see cref="FloatingPanelAnimationHost"/>, and serves as the chrome and background  of the FloatingPanel.
    /// </summary>
    private Panel Chrome
    {
      get
      {
        return this.chrome;
      }
      set
      {
        this.chrome = value;
      }
    }

    /// <summary>
    /// Gets or sets the presenter that is used to present the content that the FloatingPanel is contextual to.
    /// </summary>
    private ContentPresenter ContentHost
    {
      get
      {
        return this.contentHost;
      }
      set
      {
        this.contentHost = value;
      }
    }

    /// <summary>
    /// Gets or sets the transformation that is used to move the  <see cref="Chrome"/> element toward and away from the viewport.
    /// </summary>
    private TranslateTransform Transformation
    {
      get
      {
        return this.transformation;
      }
      set
      {
        this.transformation = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the FloatingPanel is currently open.
    /// </summary>
    private bool IsOpen
    {
      get
      {
        return this.isOpen;
      }
      set
      {
        this.isOpen = value;
      }
    }

    #endregion

    #region Lifecycle

    /// <summary>
    /// Initializes static members of the FloatingPanelAnimationHost class.
    /// </summary>
    static FloatingPanelAnimationHost()
    {
      #region Dependency Property Overrides

      DefaultStyleKeyProperty.OverrideMetadata(typeof(FloatingPanelAnimationHost), new FrameworkPropertyMetadata(typeof(FloatingPanelAnimationHost)));

      #endregion // Dependency Property Overrides
      
      #region Event Registration

      EventManager.RegisterClassHandler(typeof(FloatingPanelAnimationHost), SizeChangedEvent, new SizeChangedEventHandler(HandleSizeChanged));

      #endregion
      
    }

    #endregion // Lifecycle

    #region Methods

    /// <summary>
    /// Called when the visual tree is constructed.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      Panel chrome = this.GetTemplateChild("PART_Chrome") as Panel;
      this.Chrome = (chrome != null) ? chrome : new Canvas();

      ContentPresenter contentHost = this.GetTemplateChild("PART_ContentHost") as ContentPresenter;
      this.ContentHost = contentHost ?? new ContentPresenter();

      TranslateTransform transformation = this.GetTemplateChild("PART_Transformation") as TranslateTransform;
      this.Transformation = transformation ?? new TranslateTransform();
    }

    /// <summary>
    /// Closes the FloatingPanelAnimationHost, clearing the FloatingPanelAnimationHost.
    /// </summary>
    internal void Disconnect()
    {
      this.ClearAnimation();
    }
    
    /// <summary>
    /// Processing to perform when the size of the FloatingPanel has changed.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="eventArgs">The arguments for the event.</param>
    private static void HandleSizeChanged(object sender, object eventArgs)
    {
      FloatingPanelAnimationHost floatingPanelAnimationHost = sender as FloatingPanelAnimationHost;
      if (floatingPanelAnimationHost != null)
      {
        floatingPanelAnimationHost.OnSizeChanged();
      }
    }

    /// <summary>
    /// Removes the animation that opens or closes the FloatingPanel.
    /// </summary>
    private void ClearAnimation()
    {
      if (this.animation != null)
      {
        // The handler is detached first so that skipping or stopping a running storyboard cannot
        // re-enter HandleAnimationCompleted and mark the panel open.
        this.animation.Completed -= this.HandleAnimationCompleted;
        // SkipToFill lands every animated value on its end value before Stop, and Remove then
        // releases the clock so the values it held no longer override local values.
        this.animation.SkipToFill(this);
        this.animation.Stop(this);
        this.animation.Remove(this);
        this.animation = null;
      }

      // Resets the local offsets of the template transform, which are set separately from the
      // storyboard that animates it.
      if (this.Transformation != null)
      {
        this.Transformation.X = 0;
        this.Transformation.Y = 0;
      }
    }

    /// <summary>
    /// Creates an animation that toggles the visiblity of the FloatingPanel.
    /// </summary>
    /// <param name="x">The value to animate the X coordinate to.</param>
    /// <param name="y">The value to animate to the Y coordinate to.</param>
    private void CreateAnimation(double x, double y)
    {
      // Once the panel has opened, later size changes snap it into place instead of sliding it in
      // again.
      if (this.IsOpen)
      {
        this.Transformation.X = 0;
        this.Transformation.Y = 0;
        return;
      }

      // Starts the transform at the offscreen offset; the storyboard then animates this transform
      // back to 0.
      this.Transformation.X = x;
      this.Transformation.Y = y;

      TimeSpan easingDuration = TimeSpan.FromMilliseconds(70.0);
      var yAnimation = new DoubleAnimation { To = 0d, Duration = easingDuration };
      yAnimation.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut };

      this.animation = new Storyboard
      {
        Duration = easingDuration
      };
      this.animation.Children.Add(yAnimation);

      // Only one axis is animated: a nonzero x means a Left or Right dock, so X slides; otherwise
      // Y slides. With Left dock and a chrome width of 300, x is -300 and X eases from -300 to 0
      // over 70 ms.
      if (x == 0d)
      {
        Storyboard.SetTargetProperty(yAnimation, new PropertyPath(TranslateTransform.YProperty));
      }
      else
      {
        Storyboard.SetTargetProperty(yAnimation, new PropertyPath(TranslateTransform.XProperty));
      }

      Storyboard.SetTarget(yAnimation, this.Transformation);
      this.animation.Completed += this.HandleAnimationCompleted;
      // Passing true makes the storyboard controllable, which the Stop and Remove calls in
      // ClearAnimation need.
      this.animation.Begin(this, true);
    }

    /// <summary>
    /// Processing to perform when the open / close animation has completed.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="eventArgs">The arguments for the event.</param>
    private void HandleAnimationCompleted(object sender, EventArgs eventArgs)
    {
      // IsOpen is set before clearing so that the size change that follows takes the snap path in
      // CreateAnimation.
      this.IsOpen = true;
      this.ClearAnimation();
    }

    /// <summary>
    /// Occurs when the size of the viewport changes.
    /// </summary>
    private void OnSizeChanged()
    {
      // Any slide that is still running is cut short before a new one is built, so only one
      // storyboard ever targets the transform.
      this.ClearAnimation();

      // Without a FloatingPanel as content there is no dock edge or size to use, so the control
      // stays with its offsets reset.
      FloatingPanel host = this.Content as FloatingPanel;
      if (host == null)
      {
        return;
      }

      Size size = host.RenderSize;
      // The chrome is never smaller than this host, and grows to fit content that is larger than
      // it.
      this.Chrome.Width = Math.Max(size.Width, this.ActualWidth);
      this.Chrome.Height = Math.Max(size.Height, this.ActualHeight);

      double x = 0;
      double y = 0;
      // Left and Top give negative offsets and Right and Bottom positive ones, each the chrome's
      // full extent; any other Dock value leaves both at 0, so Y is animated from 0 to 0.
      switch (host.Dock)
      {
        case Dock.Left:
          x -= this.Chrome.Width;
          break;
        case Dock.Top:
          y -= this.Chrome.Height;
          break;
        case Dock.Right:
          x = this.Chrome.Width;
          break;
        case Dock.Bottom:
          y = this.Chrome.Height;
          break;
      }

      this.CreateAnimation(x, y);
    }

    #endregion // Methods
  }
}
