/*
 * Picks the mouse cursor shown while a point-based measurement is active. A null measurement, or
 * one whose type has no entry, gets the standard cross cursor.
 */
namespace Evvovik.Quatato.Visualization
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Evvovik.Quatato.Domain;
    using Evvovik.Quatato.Domain.Measurement;

    internal static class PointBasedMeasurementExtenions
    {
        public static Cursor ToCursor(this PointBasedMeasurement pointBasedMeasurement)
        {
            if (pointBasedMeasurement == null)
                return System.Windows.Input.Cursors.Cross;

            // The lookup uses the exact runtime type. A subclass that is not listed falls back to
            // the cross cursor rather than to the PointBasedMeasurement entry.
            var measurementType = pointBasedMeasurement.GetType();
            if (!_cursorConfiguration.ContainsKey(measurementType))
                return System.Windows.Input.Cursors.Cross;

            return _cursorConfiguration[measurementType];
        }

        /// <summary>
        /// The map has four entries, one per measurement type. The base PointBasedMeasurement entry
        /// only matches objects whose runtime type is exactly that class.
        /// </summary>
        private static readonly IDictionary<Type, Cursor> _cursorConfiguration = new Dictionary<Type, Cursor>
        {
            { typeof(AngleMeasurement), Cursors.CustomCursors.ActiveAngleMeasurement },
            { typeof(DistanceMeasurement), Cursors.CustomCursors.ActiveDistanceMeasurement },
            { typeof(LineStripMeasurement), Cursors.CustomCursors.ActiveFreehandMeasurement },
            { typeof(PointBasedMeasurement), Cursors.CustomCursors.ActiveReferenceMeasurement }
        };
    }
}
