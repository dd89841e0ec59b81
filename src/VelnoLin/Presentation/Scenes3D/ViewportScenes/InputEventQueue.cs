using System;
using System.Collections.Generic;

using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Common.InputEvents;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    internal partial class InputEventQueue
    {
        // Event counter
        private static int s_EventCounter;

        private static readonly ILogger s_Logger = LoggerService.GetInstance().GetLogger(typeof(InputEventQueue));

        // The actual event queue lists
        private readonly List<InputEvent> _inputEventsList;

        /// <summary>
        /// Touch events are kept per touch Id so that Move coalescing only merges moves of the same
        /// finger.
        /// </summary>
        private readonly Dictionary<int, List<TouchEvent>> _touchEventDict;

        // The event processor to execute pushed events
        private readonly Action<InputEvent> _eventProcessor;

        // A flag for queueing
        private bool _eventQueueing;

        public InputEventQueue(Action<InputEvent> eventProcessor)
        {
            _eventProcessor = eventProcessor;
            _inputEventsList = new List<InputEvent>();
            _touchEventDict = new Dictionary<int, List<TouchEvent>>();
        }

        /// <summary>
        /// Start queueing of events
        /// </summary>
        public void BeginQueueing()
        {
            _eventQueueing = true;
        }

        /// <summary>
        /// End queueing of events.
        /// If events present in queue, post them to the event processor.
        /// </summary>
        public void EndQueueing()
        {
            _eventQueueing = false;

            ProcessEventList();
        }

        /// <summary>
        /// Push an event and add a time tag for later sorting
        /// </summary>
        /// <summary>
        /// Hands the queued events, mouse, key and touch alike, to the processor in the order in which they arrived
        /// (their time stamps) and empties the queue.
        /// </summary>
        private void ProcessEventList()
        {
            var events = new List<InputEvent>();

            lock (_inputEventsList)
            {
                events.AddRange(_inputEventsList);
                _inputEventsList.Clear();
            }

            lock (_touchEventDict)
            {
                foreach (var touchEvents in _touchEventDict.Values)
                    events.AddRange(touchEvents);
                _touchEventDict.Clear();
            }

            events.Sort(InputEvent.Compare);
            events.ForEach(_eventProcessor);
        }

        public void ProcessEvent(InputEvent e)
        {
            // Stamped before the queueing check, so direct and queued events share one increasing
            // order used for later sorting.
            e.TimeStamp = s_EventCounter++;

            if (!_eventQueueing)
            {
                _eventProcessor(e);
                return;
            }

            if (e is TouchEvent touchEvent)
            {
                // This check and insert run outside the lock below, so they rely on pushes
                // arriving from a single thread.
                if (!_touchEventDict.ContainsKey(touchEvent.Id))
                {
                    _touchEventDict[touchEvent.Id] = new List<TouchEvent>();
                }

                lock (_touchEventDict)
                {
                    // Only a Move directly after another Move for this Id is overwritten; Down and
                    // Up are always appended, so moves are never merged across them.
                    if (touchEvent.Action == TouchEvent.TouchAction.Move)
                    {
                        int eventDictLength = _touchEventDict[touchEvent.Id].Count - 1;

                        if (eventDictLength >= 0 &&
                            _touchEventDict[touchEvent.Id][eventDictLength].Action == TouchEvent.TouchAction.Move)
                        {
                            // Replacing keeps the older Move's position in the list but carries
                            // the newest event and timestamp.
                            _touchEventDict[touchEvent.Id][eventDictLength] = touchEvent;
                            return;
                        }
                    }

                    _touchEventDict[touchEvent.Id].Add(touchEvent);
                }

                return;
            }

            var list = _inputEventsList;
            lock (list)
            {
                // It is time to replace
                if (e is MouseEvent mouseEvent)
                {
                    // If the last queued event is a Mouse Move, replace it with the newest one
                    if (mouseEvent.Type == MouseEventType.Move)
                    {
                        int eventListLength = _inputEventsList.Count - 1;

                        // Coalescing only applies when the very last queued event is a mouse move;
                        // any other event in between keeps both moves.
                        if (eventListLength >= 0 && _inputEventsList[eventListLength] is MouseEvent lastMouseEvent)
                        {
                            // This event needs to be replaced
                            if (lastMouseEvent.Type == MouseEventType.Move)
                            {
                                _inputEventsList[eventListLength] = mouseEvent;
                                return;
                            }
                        }
                    }
                }

                // Non-mouse events and non-move mouse events are appended in arrival order.
                _inputEventsList.Add(e);
            }
        }
    }
}
