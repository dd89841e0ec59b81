/*
 * Button that disables itself on each click and enables itself again after TimerIntervall
 * milliseconds (default 1000), using a new DispatcherTimer per click. Double-clicks are swallowed
 * in the preview phase.
 */
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

using EventArgs = System.EventArgs;

using Button = System.Windows.Controls.Button;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using TimeSpan = System.TimeSpan;

namespace VelnoLin.Presentation.Controls
{
  public class TimedButton : Button
  {
    public TimedButton()
    {
      TimerIntervall = 1000;
    }

    public int TimerIntervall { get; set; }

    protected override void OnClick()
    {
      IsEnabled = false;

      DispatcherTimer timer = new DispatcherTimer();
      timer.Tick += OnTimeout;
      timer.Interval = TimeSpan.FromMilliseconds(TimerIntervall);
      timer.Start();

      base.OnClick();
    }

    protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
    {
      e.Handled = true;
    }

    private void OnTimeout(object sender, EventArgs e)
    {
      DispatcherTimer timer = sender as DispatcherTimer;
      if (timer != null)
      {
        timer.Stop();
        // Stopping makes each timer fire once, and detaching the handler lets it be collected.
        timer.Tick -= OnTimeout;
      }

      IsEnabled = true;
    }
  }
}
