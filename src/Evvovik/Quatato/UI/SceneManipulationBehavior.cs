/*
 * Turns touch manipulation on a scene view into camera actions through an attached IsEnabled
 * property. Setting it to true enables manipulation on the element and subscribes the static
 * manipulation and touch-capture handlers, and setting it to false unsubscribes them. Capture
 * events keep a read-only attached TouchPointCounter in step with the captured touches. Each delta
 * uses the live touch count to pick the action: one finger rotates, two or more pan and zoom, and
 * inertial deltas rotate. The chosen action is published in the read-only attached
 * ManipulationModes property, which the starting, inertia and completion handlers reset to None.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using log4net;

namespace Evvovik.Quatato.UI
{
    public class SceneManipulationBehavior
    {
        #region Private Fields

        /// <summary>
        /// Native high-resolution counter read used by GetCurrentTimestamp.
        /// </summary>
        [DllImport("Kernel32.dll", SetLastError = false)]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(SceneManipulationBehavior));

        #endregion

        #region IsEnabled

        /// <summary>
        /// Attached flag whose change callback wires or unwires the manipulation handlers; the
        /// default is false, so nothing is hooked until it is set to true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(SceneManipulationBehavior),
                                                new UIPropertyMetadata(false, OnEnableChanged));

        public static bool GetIsEnabled(DependencyObject d)
        {
            return (bool)d.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject d, bool value)
        {
            d.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Rejects any target that is not a SceneView, then attaches on true and detaches on false.
        /// WPF calls this only when the value actually changes, so assigning true again does not
        /// subscribe the handlers a second time.
        /// </summary>
        private static void OnEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs arg)
        {
            if (d is SceneView == false)
                throw new ArgumentException("SceneManipulationBehavior has to be attached to a SceneView3D.");

            if ((bool)arg.NewValue)
                AddManipulationBehavior(d as UIElement);
            else
                RemoveManipulationBehavior(d as UIElement);
        }

        #endregion

        #region Current System Time

        /// <summary>
        /// Returns the raw performance-counter tick count, not a time in seconds; turning the
        /// difference of two readings into time needs the counter frequency.
        /// </summary>
        internal static long GetCurrentTimestamp()
        {
            long ticks;
            QueryPerformanceCounter(out ticks);
            return ticks;
        }
        #endregion

        #region Behavior Wiring

        private static void AddManipulationBehavior(UIElement element)
        {
            // Without this flag WPF raises no manipulation events for the element, so none of the
            // handlers below would run.
            element.IsManipulationEnabled = true;

            element.ManipulationStarting += ManipulationStarting;
            element.ManipulationInertiaStarting += ManipulationInertiaStarting;
            element.ManipulationDelta += ManipulationDelta;
            element.ManipulationCompleted += ManipulationCompleted;

            element.GotTouchCapture += GotTouchCapture;
            element.LostTouchCapture += LostTouchCapture;

            log.DebugFormat("Attached SceneManipulationBehavior to {0}", element);
        }

        /// <summary>
        /// Counts the touch devices currently captured to the element; this live count, not the
        /// cached counter, decides which action a delta performs.
        /// </summary>
        private static int CountCapturedTouchPoints(UIElement element)
        {
            if (element == null) throw new ArgumentNullException("UIElement");
            return element.TouchesCaptured.Count();
        }

        /// <summary>
        /// Clears the published mode once the gesture, including any inertia, has ended.
        /// </summary>
        private static void ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            log.DebugFormat("MANIPULATION: Completed");
            SetManipulationMode(e.ManipulationContainer as DependencyObject, ManipulationModes.None);
        }

        private static void ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // The container is the view itself because ManipulationStarting sets it to the sender.
            // If the cached counter differs from the live capture count, it is corrected here
            // before the count is used.
            var viewport = e.ManipulationContainer as SceneView;
            var act = CountCapturedTouchPoints(viewport);
            if (GetTouchPointCounter(viewport) != act)
            {
                log.Warn("Touch point counter mismatch.");
                SetTouchPointCounter(e.ManipulationContainer as UIElement, act);
            }

            Vector translationVct = e.DeltaManipulation.Translation;
            Vector scaleVct = e.DeltaManipulation.Scale;
            Vector expansionVct = e.DeltaManipulation.Expansion;

            // Translation counts if either axis moved at all and scale if either factor differs
            // from 1, but expansion counts only above half a unit, so small changes in finger
            // distance during a two-finger pan do not zoom.
            bool trans = translationVct.X != 0.0d || translationVct.Y != 0.0d;
            bool scale = scaleVct.X != 1.0d || scaleVct.Y != 1.0d;
            bool expan = e.DeltaManipulation.Expansion.Length > 0.5;


            // Only a SceneView3D reacts; for any other sender the delta is left unhandled.
            if (sender is SceneView3D)
            {

                var sceneView = (sender as SceneView3D);
                // Inertial deltas always rotate, whatever the finger count was, with the same axis
                // swap as the one-finger case; the mode is not updated here and stays None from
                // InertiaStarting.
                if (e.IsInertial) sceneView.Rotate(translationVct.Y, translationVct.X);
                else
                {
                    log.DebugFormat("     DELTA: {0}={1}, Scale {2}, Expansion {3}",
                                    act < 2 ? "Rotate" : "Panning",
                                    trans ? translationVct.ToString() : "  no  ",
                                    scale ? scaleVct.ToString() : "  no  ",
                                    expan ? expansionVct.ToString() : " eps ");

                    // One finger rotates: the vertical drag goes into the first Rotate argument
                    // and the horizontal drag into the second, e.g. a translation of (10, 5) calls
                    // Rotate(5, 10).
                    if (act == 1)
                    {
                        if (trans)
                        {
                            SetManipulationMode(e.ManipulationContainer as DependencyObject, ManipulationModes.Rotate);
                            sceneView.Rotate(translationVct.Y, translationVct.X);
                        }
                    }
                    else if (act >= 2)
                    {
                        // With two or more fingers, pinch and drag can both act in the same delta;
                        // the combined flags are published before either is applied.
                        ManipulationModes activeModes = ManipulationModes.None;
                        if (expan) activeModes |= ManipulationModes.Scale;
                        if (trans) activeModes |= ManipulationModes.Translate;
                        if (activeModes != ManipulationModes.None)
                        {
                            SetManipulationMode(e.ManipulationContainer as DependencyObject, activeModes);
                            // Zoom uses the mean of the two scale factors, e.g. X 1.1 and Y 1.0
                            // give a factor of 1.05, even though the decision to zoom was made
                            // from the expansion.
                            if (activeModes.HasFlag(ManipulationModes.Scale))
                                sceneView.BoundedZoom((scaleVct.X + scaleVct.Y) / 2.0d);
                            if (activeModes.HasFlag(ManipulationModes.Translate))
                                sceneView.BoundedPan(translationVct.X, translationVct.Y);
                        }
                    }
                }
                // Marked handled for every SceneView3D delta, inertial or not, even when no action
                // was taken.
                e.Handled = true;
            }
        }

        private static void ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            log.DebugFormat("MANIPULATION: InertiaStarting");

            // The gesture is no longer driven by the fingers, so the mode is reset before the
            // inertia deltas arrive.
            SetManipulationMode(e.ManipulationContainer as DependencyObject, ManipulationModes.None);
            log.InfoFormat("     Initial Velocity: Linear={0} Expansion={1} Angular={2} ",
                           e.InitialVelocities.LinearVelocity * 1000d,
                           e.InitialVelocities.ExpansionVelocity * 1000d,
                           e.InitialVelocities.AngularVelocity * 1000d);
            // WPF reports velocity in device-independent units per millisecond; multiplying by
            // 1000 gives units per second, and dividing by 4 lets inertia glide a quarter of a
            // second's travel, e.g. a speed of 2 gives a displacement of 500.
            e.TranslationBehavior.DesiredDisplacement = e.InitialVelocities.LinearVelocity.Length * 1000d / 4.0d;
        }

        private static void ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            log.DebugFormat("MANIPULATION: Starting");
            // Makes the view its own container so deltas are relative to it and the other handlers
            // can read the view back from ManipulationContainer.
            e.ManipulationContainer = sender as IInputElement;
            // Rotation is not requested from WPF; one-finger translation is turned into scene
            // rotation in ManipulationDelta instead.
            e.Mode = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
            e.Handled = true;
            SetManipulationMode(e.ManipulationContainer as DependencyObject, ManipulationModes.None);
        }

        private static void RemoveManipulationBehavior(UIElement element)
        {
            // Mirrors AddManipulationBehavior handler for handler, so no handler keeps firing on
            // the element after detaching.
            element.IsManipulationEnabled = false;
            element.ManipulationStarting -= ManipulationStarting;
            element.ManipulationInertiaStarting -= ManipulationInertiaStarting;
            element.ManipulationDelta -= ManipulationDelta;
            element.ManipulationCompleted -= ManipulationCompleted;

            element.GotTouchCapture -= GotTouchCapture;
            element.LostTouchCapture -= LostTouchCapture;
            log.DebugFormat("Detached SceneManipulationBehavior from {0}", element);
        }
        #endregion

        #region Touchpoint Counter #4

        /// <summary>
        /// Read-only attached count of captured touches; only this class holds the key, so outside
        /// code can read the value but not set it.
        /// </summary>
        private static readonly DependencyPropertyKey TouchPointCounterPropertyKey = DependencyProperty.RegisterAttachedReadOnly
              (
                  "TouchPointCounter",
                  typeof(int),
                  typeof(SceneManipulationBehavior),
                  new FrameworkPropertyMetadata
                  (
                      0,
                      TouchPointCounter_PropertyChanged
                  )
              );

        public static readonly DependencyProperty TouchPointCounterProperty
        = TouchPointCounterPropertyKey.DependencyProperty;

        /// <summary>
        /// Got and lost capture both recount the captured touches, so each event stores the actual
        /// count instead of adjusting a running total.
        /// </summary>
        private static void GotTouchCapture(object sender, TouchEventArgs e)
        {
            SetTouchPointCounter(sender as UIElement, CountCapturedTouchPoints(sender as UIElement));
        }

        private static void LostTouchCapture(object sender, TouchEventArgs e)
        {
            SetTouchPointCounter(sender as UIElement, CountCapturedTouchPoints(sender as UIElement));
        }

        public static int GetTouchPointCounter(UIElement element)
        {
            return (int)element.GetValue(TouchPointCounterProperty);
        }

        private static void SetTouchPointCounter(UIElement element, int value)
        {
            element.SetValue(TouchPointCounterPropertyKey, value);
        }

        private static void TouchPointCounter_PropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region ManipulationModes

        /// <summary>
        /// Read-only attached property showing which action the current gesture performs; it is
        /// written only through SetManipulationMode from the handlers above.
        /// </summary>
        private static readonly DependencyPropertyKey ManipulationModesPropertyKey
            = DependencyProperty.RegisterAttachedReadOnly
              (
                  "ManipulationModes",
                  typeof(ManipulationModes),
                  typeof(SceneManipulationBehavior),
                  new FrameworkPropertyMetadata
                  (
                      ManipulationModes.None
                      , ManipulationModes_PropertyChanged
                  )
              );

        public static readonly DependencyProperty ManipulationModesProperty
            = ManipulationModesPropertyKey.DependencyProperty;

        public static ManipulationModes GetManipulationModes(DependencyObject element)
        {
            return (ManipulationModes)element.GetValue(ManipulationModesProperty);
        }


        private static void ManipulationModes_PropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void SetManipulationMode(DependencyObject element, ManipulationModes value)
        {
            element.SetValue(ManipulationModesPropertyKey, value);
        }
        #endregion
    }
}
