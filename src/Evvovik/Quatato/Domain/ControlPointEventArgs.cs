using System;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Tells that a control point was added to a measurement: the point and the index it got.
    /// </summary>
    public class ControlPointEventArgs : EventArgs
    {
        public ControlPointEventArgs(int addedIndex, ControlPoint addedControlPoint)
        {
            AddedIndex = addedIndex;
            AddedControlPoint = addedControlPoint;
        }

        public int AddedIndex { get; }

        public ControlPoint AddedControlPoint { get; }
    }
}
