/*
 * Carries the new DSHub connection state, true when connected, to event subscribers.
 */
using System;

namespace VelnoLin.Tools.ServiceDiscovery
{
  public class DSHubConnectionModeChangedEventArgs : EventArgs
  {
    public DSHubConnectionModeChangedEventArgs(bool isConnected)
    {
      IsConnected = isConnected;
    }

    public bool IsConnected { get; private set; }
  }
}
