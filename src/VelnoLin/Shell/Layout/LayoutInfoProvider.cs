using System;
using System.Windows;
using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// The phase bar's position as the shell last reported it; the listeners hear of each change.
    /// </summary>
    public class LayoutInfoProvider : ILayoutInfoProvider, ILayoutSink
    {
        private Point _phasebarPosition;

        public event Action PositionChanged;

        public Point GetPhasebarPosition() => _phasebarPosition;

        public void UpdatePhasebarPosition(Point position)
        {
            if (_phasebarPosition == position)
            {
                return;
            }

            _phasebarPosition = position;
            PositionChanged?.Invoke();
        }
    }
}
