/*
 * Event arguments for a change of rendering state, carrying the new state, the scene and a logical
 * time, all fixed at construction.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
  public class RenderingStateChangingEventArgs : EventArgs
  {
	public enum RenderingState
	{
	  Starting,
	  Finished,
	  Idle,
	}

	public RenderingStateChangingEventArgs(RenderingState renderingState, Scene scene, TimeSpan logicalTime)
	{
	  State = renderingState;
	  Scene = scene;
	  LogicalTime = logicalTime;
	}

	public RenderingState State { get; private set; }

	public Scene Scene { get; private set; }

	public TimeSpan LogicalTime { get; private set; }
  }
}
