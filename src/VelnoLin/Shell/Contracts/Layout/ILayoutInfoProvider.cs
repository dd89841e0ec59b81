using System;
using System.Windows;

// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// Supplies the phasebar position and notifies when it moves.
    /// </summary>
    public interface ILayoutInfoProvider
    {
        /// <summary>
        /// Occurs when [position changed].
        /// </summary>
        event Action PositionChanged;

        /// <summary>
        /// Read it again after PositionChanged, as the value is not pushed with the event.
        /// </summary>
        Point GetPhasebarPosition();
    }
}
