using System;

namespace VelnoLin.Tools
{
	/// <summary> Interface for queues, with add workitem action </summary>
    public interface IQueueRunner
    {
        /// <summary> Adds a new workitem to the queue to process </summary>
        /// <param name="action"> Action to handle for the queue </param>
        void AddWorkItem(Action action);
    }
}
