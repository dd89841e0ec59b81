/*
 * Reports the phase bar position as a WPF Point, both on demand and through a registered change
 * callback.
 */
using System;
using System.Windows;

namespace Evvovik.Api.Planning.V3.Runtime.Workspace {
  public interface IPhaseBarLayoutHelper {
    void RegisterForPositionChanged(Action<Point> phasebarPositionCallback);

    Point GetPhasebarPosition();
  }
}
