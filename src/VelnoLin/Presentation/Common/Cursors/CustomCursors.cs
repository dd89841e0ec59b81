/*
 * Exposes a fixed set of mouse cursors as static read-only properties, all built once by the
 * static constructor the first time any member of CustomCursors is used. Most cursors are read
 * from .cur files embedded as WPF resources in this same assembly, through LoadCursor. The
 * not-allowed cursor is the system No cursor, and the two 3D clipping cursors are set to null.
 * LoadCursor logs failures through a logger fetched from LoggerService and returns the Arrow
 * cursor instead, so Arrow has to be loaded before the others for that substitute to exist.
 */
using System.Windows.Input;
using NotAllowedCursors = System.Windows.Input.Cursors;
using System;
using System.Windows;
using VelnoLin.Tools.Extensions.Logging;
using System.IO;
using System.Windows.Resources;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Presentation.Common.Cursors
{
    /// <summary>
    /// Holds no instance state; every member is static, so the cursors are shared by all callers
    /// and loaded only once.
    /// </summary>
    public class CustomCursors
    {
        private static readonly Cursor ArrowCursor;

        private static readonly Cursor NotAllowedInteractionCursor;

        private static readonly Cursor ZPlaneCursor;

        /// <summary>
        /// Not readonly, unlike the other fields, because the Tilt property's private setter writes
        /// to it.
        /// </summary>
        private static Cursor TiltCursor;

        private static readonly Cursor BrightnessContrastAdjustmentCursor;

        private static readonly Cursor ActiveDistanceMeasurementCursor;

        private static readonly Cursor InactiveDistanceMeasurementCursor;

        private static readonly Cursor ActiveDensityMeasurementCursor;

        private static readonly Cursor InactiveDensityMeasurementCursor;

        private static readonly Cursor ActiveAngleMeasurementCursor;

        private static readonly Cursor InactiveAngleMeasurementCursor;

        private static readonly Cursor ActiveFreehandMeasurementCursor;

        private static readonly Cursor InactiveFreehandMeasurementCursor;

        private static readonly Cursor ActiveReferenceMeasurementCursor;

        private static readonly Cursor InactiveReferenceMeasurementCursor;

        private static readonly Cursor ActiveFreeTextAnnotationCursor;

        private static readonly Cursor InactiveFreeTextAnnotationCursor;

        private static readonly Cursor ActiveClipping3DCursor;

        private static readonly Cursor InactiveClipping3DCursor;

        private static readonly Cursor OpenHandCursor;

        private static readonly Cursor ClosedHandCursor;

        private static readonly Cursor TiltHorizontalCursor;

        private static readonly Cursor TiltVerticalCursor;

        private static readonly Cursor Rotate2DCursor;

        private static readonly Cursor Rotate3DCursor;

        static CustomCursors()
        {
            // One logger is fetched here and handed to every LoadCursor call, so all load failures
            // are reported under this type.
            ILogger logger = null;
            LoggerService loggerService = LoggerService.GetInstance();
            logger = loggerService.GetLogger(typeof(CustomCursors));

            // Arrow must be loaded first. LoadCursor's fallback returns the Arrow property, which
            // reads this field, so later failures get the loaded arrow. If this call itself fails,
            // the fallback reads a field that is still null, and Arrow stays null.
            ArrowCursor = LoadCursor("Cursors/Arrow.cur", logger);
            // A stock system cursor with no resource file, so this entry cannot fail to load.
            NotAllowedInteractionCursor = NotAllowedCursors.No;
            ZPlaneCursor = LoadCursor("Cursors/Zplane.cur",logger);
            TiltHorizontalCursor = LoadCursor("Cursors/TiltHorizontal.cur", logger);
            TiltVerticalCursor = LoadCursor("Cursors/TiltVertical.cur", logger);
            Rotate2DCursor = LoadCursor("Cursors/2DRotate.cur", logger);
            Rotate3DCursor = LoadCursor("Cursors/3DRotate.cur", logger);
            BrightnessContrastAdjustmentCursor = LoadCursor("Cursors/BrightnessContrastAdjustment.cur", logger);
            InactiveDistanceMeasurementCursor = LoadCursor("Cursors/DistanceMeasurementInactive.cur", logger);
            ActiveDistanceMeasurementCursor = LoadCursor("Cursors/DistanceMeasurementActive.cur", logger);
            InactiveDensityMeasurementCursor = LoadCursor("Cursors/DensityMeasurementInactive.cur", logger);
            ActiveDensityMeasurementCursor = LoadCursor("Cursors/DensityMeasurementActive.cur", logger);
            InactiveAngleMeasurementCursor = LoadCursor("Cursors/AngleMeasurementInactive.cur", logger);
            ActiveAngleMeasurementCursor = LoadCursor("Cursors/AngleMeasurementActive.cur", logger);
            ActiveFreehandMeasurementCursor = LoadCursor("Cursors/FreehandAnnotationActive.cur", logger);
            InactiveFreehandMeasurementCursor = LoadCursor("Cursors/FreehandAnnotationInactive.cur", logger);
            ActiveReferenceMeasurementCursor = LoadCursor("Cursors/ReferenceMeasurementActive.cur", logger);
            InactiveReferenceMeasurementCursor = LoadCursor("Cursors/ReferenceMeasurementInactive.cur", logger);
            ActiveFreeTextAnnotationCursor = LoadCursor("Cursors/FreeTextAnnotationActive.cur", logger);
            InactiveFreeTextAnnotationCursor = LoadCursor("Cursors/FreeTextAnnotationInactive.cur", logger);
            // Both clipping cursors are assigned null without loading anything, so
            // ActiveClipping3D and InactiveClipping3D return null to their callers.
            ActiveClipping3DCursor = null;
            InactiveClipping3DCursor = null;
            OpenHandCursor = LoadCursor("Cursors/HandOpen.cur", logger);
            ClosedHandCursor = LoadCursor("Cursors/HandClose.cur", logger);
        }

        public static Cursor Arrow
        {
            get { return ArrowCursor; }
        }

        public static Cursor NotAllowedInteraction
        {
            get { return NotAllowedInteractionCursor; }
        }

        public static Cursor ZPlane
        {
            get { return ZPlaneCursor; }
        }

        public static Cursor Tilt
        {
            get { return TiltCursor; }
            private set { TiltCursor = value; }
        }

        public static Cursor BrightnessContrastAdjustment
        {
            get { return BrightnessContrastAdjustmentCursor; }
        }

        public static Cursor ActiveDistanceMeasurement
        {
            get { return ActiveDistanceMeasurementCursor; }
        }

        public static Cursor InactiveDistanceMeasurement
        {
            get { return InactiveDistanceMeasurementCursor; }
        }

        public static Cursor ActiveDensityMeasurement
        {
            get { return ActiveDensityMeasurementCursor; }
        }

        public static Cursor InactiveDensityMeasurement
        {
            get { return InactiveDensityMeasurementCursor; }
        }

        public static Cursor ActiveAngleMeasurement
        {
            get { return ActiveAngleMeasurementCursor; }
        }

        public static Cursor InactiveAngleMeasurement
        {
            get { return InactiveAngleMeasurementCursor; }
        }

        public static Cursor ActiveFreehandMeasurement
        {
            get { return ActiveFreehandMeasurementCursor; }
        }

        public static Cursor InactiveFreehandMeasurement
        {
            get { return InactiveFreehandMeasurementCursor; }
        }

        public static Cursor ActiveReferenceMeasurement
        {
            get { return ActiveReferenceMeasurementCursor; }
        }

        public static Cursor InactiveReferenceMeasurement
        {
            get { return InactiveReferenceMeasurementCursor; }
        }

        public static Cursor ActiveFreeTextAnnotation
        {
            get { return ActiveFreeTextAnnotationCursor; }
        }

        public static Cursor InactiveFreeTextAnnotation
        {
            get { return InactiveFreeTextAnnotationCursor; }
        }

        public static Cursor ActiveClipping3D
        {
            get { return ActiveClipping3DCursor; }
        }

        public static Cursor InactiveClipping3D
        {
            get { return InactiveClipping3DCursor; }
        }

        public static Cursor HandOpen
        {
            get { return OpenHandCursor; }
        }

        public static Cursor HandClose
        {
            get { return ClosedHandCursor; }
        }

        public static Cursor TiltHorizontal
        {
            get { return TiltHorizontalCursor; }
        }

        public static Cursor TiltVertical
        {
            get { return TiltVerticalCursor; }
        }

        public static Cursor Rotate2D
        {
            get { return Rotate2DCursor; }
        }

        public static Cursor Rotate3D
        {
            get { return Rotate3DCursor; }
        }

        /// <summary>
        /// Takes both parameters as object. The logger is cast to ILogger only after a null check,
        /// so passing a null logger turns off all logging for the call.
        /// </summary>
        private static Cursor LoadCursor(object location, object logger)
        {
            Cursor cursor = null;

            try
            {
                // load from resource
                StreamResourceInfo streamResourceInfo = Application.GetResourceStream(new Uri("/" + typeof(CustomCursors).Assembly.GetName().Name + ";component/" + location, UriKind.Relative));

                if (streamResourceInfo != null)
                {
                    // The Cursor is built from the resource stream's .cur data. A null
                    // streamResourceInfo leaves cursor null, and control passes to the fallback
                    // below.
                    cursor = new Cursor(streamResourceInfo.Stream);
                }
            }
            catch (Exception e)
            {
                // With a null logger the exception is swallowed silently, and cursor keeps the
                // null it started with, so the fallback path still runs.
                if (logger != null)
                {
                    ((ILogger)logger).Error(e);
                    cursor = null;
                }
            }
            if (cursor != null)
            {
                return cursor;
            }

            // Reached when no cursor was produced, either because of an exception or a null
            // resource stream, so the warning is logged for both cases.
            if (logger != null)
            {
                ((ILogger)logger).Warn("Falling back to default cursor.");
            }

            // Returns whatever ArrowCursor holds at this moment. Inside the static constructor
            // that is the already-loaded arrow for every call after the first one.
            return Arrow;
        }    
    }
}
