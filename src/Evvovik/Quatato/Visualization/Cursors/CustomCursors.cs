/*
 * Provides the viewer's cursors as static properties, filled once by the static constructor before
 * any of them is first read. Each file-based cursor is read from a resource embedded in this
 * assembly through LoadCursor. When a resource is absent or cannot be read, LoadCursor falls back
 * to Arrow, so a missing file yields the arrow cursor rather than an exception.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Resources;

namespace Evvovik.Quatato.Visualization.Cursors
{
    /// <summary>
    /// A class containing custom cursor icons for the Evvovik viewer.
    /// </summary>
    public class CustomCursors
    {
        /// <summary>
        /// Arrow is loaded first because LoadCursor returns Arrow as the fallback for every later
        /// cursor. If Arrow's own resource fails, Arrow is still null at that point and stays null.
        /// </summary>
        static CustomCursors()
        {
                Arrow = LoadCursor("Cursors/Arrow.cur");
            // Uses the stock WPF No cursor, so this one does not depend on any resource file.
            NotAllowedInteraction = System.Windows.Input.Cursors.No;
                ZPlane = LoadCursor("Cursors/Zplane.cur");
            TiltHorizontal = LoadCursor("Cursors/TiltHorizontal.cur");
            TiltVertical = LoadCursor("Cursors/TiltVertical.cur");
            Rotate3D = LoadCursor("Cursors/3DRotate.cur");
            HandOpen = LoadCursor("Cursors/HandOpen.cur");
            HandClose = LoadCursor("Cursors/HandClose.cur");
            ActiveAngleMeasurement = LoadCursor("Cursors/AngleMeasurementActive.cur");
            InactiveAngleMeasurement = LoadCursor("Cursors/AngleMeasurementInactive.cur");
            ActiveDistanceMeasurement = LoadCursor("Cursors/DistanceMeasurementActive.cur");
            InactiveDistanceMeasurement = LoadCursor("Cursors/DistanceMeasurementInactive.cur");
            ActiveFreehandMeasurement = LoadCursor("Cursors/FreehandAnnotationActive.cur");
            InactiveFreehandMeasurement = LoadCursor("Cursors/FreehandAnnotationInactive.cur");
            ActiveReferenceMeasurement = LoadCursor("Cursors/ReferenceMeasurementActive.cur");
            InactiveReferenceMeasurement = LoadCursor("Cursors/ReferenceMeasurementInactive.cur");
        }

        public static Cursor Arrow { get; private set; }
        public static Cursor NotAllowedInteraction { get; private set; }
        public static Cursor ZPlane { get; private set; }
        public static Cursor TiltHorizontal { get; private set; }
        public static Cursor TiltVertical { get; private set; }
        public static Cursor ActiveDistanceMeasurement { get; private set; }
        public static Cursor InactiveDistanceMeasurement { get; private set; }
        public static Cursor ActiveAngleMeasurement { get; private set; }
        public static Cursor InactiveAngleMeasurement { get; private set; }
        public static Cursor ActiveFreehandMeasurement { get; private set; }
        public static Cursor InactiveFreehandMeasurement { get; private set; }
        public static Cursor ActiveReferenceMeasurement { get; private set; }
        public static Cursor InactiveReferenceMeasurement { get; private set; }
        public static Cursor HandOpen { get; private set; }
        public static Cursor HandClose { get; private set; }
        public static Cursor Rotate3D { get; private set; }


        private static Cursor LoadCursor(string location)
        {
            Cursor cursor = null; ;
            try
            {
                // Builds a relative pack URI of the form /AssemblyName;component/location. For
                // example, Cursors/Arrow.cur resolves to that path inside the assembly that
                // defines CustomCursors, not the entry assembly.
                Uri uri = new  Uri("/" + typeof(CustomCursors).Assembly.GetName().Name + ";component/" + location, UriKind.Relative);
                StreamResourceInfo cursorFile = Application.GetResourceStream(uri);

                if (cursorFile != null)
                    cursor = new Cursor(cursorFile.Stream);
            }
            catch (Exception)
            {
                // Any failure while reading or parsing the resource is treated like a missing
                // resource and falls through to the fallback below.
                cursor = null;
            }
            return cursor ?? Arrow; // use Arrow cursor as fallback
        }
    }
}
