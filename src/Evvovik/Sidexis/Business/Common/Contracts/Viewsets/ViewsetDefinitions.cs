/*
 * Static layout values for viewsets in a dimensionless space whose total size is 1.5 wide by 1
 * high, plus two helpers. Most properties just return private constants. BaseTotalSize, BaseFrame,
 * NormedScale and the text sizes are fixed once during type initialization;
 * SemiCondensedBaseTextSize is 0.875 × 0.025 = 0.021875. GetAnatomicRegionsOrFallback picks the
 * box or parent regions. FitToRoi unions rectangles, pads them by one grid cell and clamps them to
 * the total size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    /// <summary>
    /// Contains definitions regarding viewsets.
    /// </summary>
    public static class ViewsetDefinitions
    {
        /// <summary>
        /// Exposed as MinimumNumberOfTemplateItems and MaximumNumberOfTemplateItems; nothing in
        /// this class enforces them.
        /// </summary>
        private const int DEFAULT_MIN_NUMBER_OF_TEMPLATE_ITEMS = 1;
        private const int DEFAULT_MAX_NUMBER_OF_TEMPLATE_ITEMS = 30;

        private const int DEFAULT_NUMBER_OF_DIGITS = 3;

        /// <summary>
        /// 40 and 60 equal the total height 1 and width 1.5 divided by the 0.025 grid cell size.
        /// </summary>
        private const int DEFAULT_DIMENSIONLESS_HEIGHT = 40;
        private const int DEFAULT_DIMENSIONLESS_WIDTH = 60;
        private const int DEFAULT_TOTAL_TO_FRAME_RELATION = 10;
        private const int DEFAULT_TOTAL_TO_TEXT_RELATION = 60;
        private const int DEFAULT_TOTAL_TO_THICKNESS_RELATION = 1000;
        private const int DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_X_OFFSET = 15;
        private const int DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_Y_OFFSET = 15;
        /// <summary>
        /// Factors of 1 leave the feedback object at its original size, and opacity 1 is fully
        /// opaque in WPF.
        /// </summary>
        private const double DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_ADDITIONAL_HEIGHT_SCALING_FACTOR = 1;
        private const double DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_ADDITIONAL_WIDTH_SCALING_FACTOR = 1;
        private const double DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_OPACITY = 1;

        private const double DEFAULT_NORMED_SCALE = 500.0;

        private const int DEFAULT_BORDER_THICKNESS_TO_TOTAL_TO_THICKNESS_RELATION = 3;
        private const int DEFAULT_QUADRANT_LINE_STROKE_THICKNESS_TO_TOTAL_TO_THICKNESS_RELATION = 2;

        private const double DEFAULT_WIDTH_TO_HEIGHT_RELATION = 1.5;

        private const double DEFAULT_BASE_TOTAL_HEIGHT = 1;
        /// <summary>
        /// Width 1.5 over height 1 gives the same 1.5 ratio as DEFAULT_WIDTH_TO_HEIGHT_RELATION.
        /// </summary>
        private const double DEFAULT_BASE_TOTAL_WIDTH = 1.5;
        private const double DEFAULT_BASE_FRAME_HEIGHT = 0.15;

        /// <summary>
        /// The frame is 0.15 of the total in each dimension: 0.225 = 0.15 × 1.5 and 0.15 = 0.15 ×
        /// 1, so it keeps the 1.5 ratio.
        /// </summary>
        private const double DEFAULT_BASE_FRAME_WIDTH = 0.225;

        /// <summary>
        /// About three times GridPenThickness (0.0015), while QuadrantLineStrokeThickness at 0.003
        /// is twice it.
        /// </summary>
        private const double DEFAULT_BORDER_UNIFORM_THICKNESS = 0.0045000000000000005;
        private const double DEFAULT_GRID_PEN_THICKNESS = 0.0015;
        private const double DEFAULT_QUADRANT_LINE_STROKE_THICKNESS = 0.003;
        private const double DEFAULT_GRID_CELL_HEIGHT = 0.025;
        private const double DEFAULT_GRID_CELL_WIDTH = 0.025;

        public static int MinimumNumberOfTemplateItems
        {
            get { return DEFAULT_MIN_NUMBER_OF_TEMPLATE_ITEMS; }
        }

        public static int MaximumNumberOfTemplateItems {
            get { return DEFAULT_MAX_NUMBER_OF_TEMPLATE_ITEMS; }
        }

        public static int NumberOfDigits
        {
            get { return DEFAULT_NUMBER_OF_DIGITS; }
        }

        // Maximum distance between two parameters which are calculated with:
        public static double Precision
        {
            // Example: NumberOfDigits 3 gives 1 / Math.Pow(10, 3) = 0.001.
            get { return 1/Math.Pow(10, NumberOfDigits); }
        }

        public static int DimensionlessHeight
        {
            get { return DEFAULT_DIMENSIONLESS_HEIGHT; }
        }

        public static int DimensionlessWidth
        {
            get { return DEFAULT_DIMENSIONLESS_WIDTH; }
        }

        public static double BaseTotalHeight
        {
            get { return DEFAULT_BASE_TOTAL_HEIGHT; }
        }

        public static double BaseTotalWidth
        {
            get { return DEFAULT_BASE_TOTAL_WIDTH; }
        }

        /// <summary>
        /// Built once from the two base properties as 1.5 by 1. FitToRoi uses this size both as its
        /// default result and as its upper clamp.
        /// </summary>
        public static Size BaseTotalSize { get; } = new Size(BaseTotalWidth, BaseTotalHeight);

        public static int TotalToFrameRelation
        {
            get { return DEFAULT_TOTAL_TO_FRAME_RELATION; }
        }

        public static int TotalToTextRelation
        {
            get { return DEFAULT_TOTAL_TO_TEXT_RELATION; }
        }

        public static int TotalToThicknessRelation
        {
            get { return DEFAULT_TOTAL_TO_THICKNESS_RELATION; }
        }

        public static int DragAndDropFeedbackObjectXOffset
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_X_OFFSET; }
        }

        public static int DragAndDropFeedbackObjectYOffset
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_Y_OFFSET; }
        }

        /// <summary>
        /// Factor to scale height of Feedback Object higher than original
        /// </summary>
        public static double DragAndDropFeedbackObjectAdditionalHeightScalingFactor
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_ADDITIONAL_HEIGHT_SCALING_FACTOR; }
        }

        /// <summary>
        /// Factor to scale width of Feedback Object higher than original
        /// </summary>
        public static double DragAndDropFeedbackObjectAdditionalWidthScalingFactor
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_ADDITIONAL_WIDTH_SCALING_FACTOR; }
        }

        /// <summary>
        /// Opacity of Feedback Object
        /// </summary>
        public static double DragAndDropFeedbackObjectOpacity
        {
            get { return DEFAULT_DRAG_AND_DROP_FEEDBACK_OBJECT_OPACITY; }
        }

        public static double BorderUniformThickness
        {
            get { return DEFAULT_BORDER_UNIFORM_THICKNESS; }
        }

        public static double GridPenThickness
        {
            get { return DEFAULT_GRID_PEN_THICKNESS; }
            
        }

        public static double QuadrantLineStrokeThickness
        {
            get { return DEFAULT_QUADRANT_LINE_STROKE_THICKNESS; }
        }

        /// <summary>
        /// Gets an empty base frame. Content must be normalized on this frame.
        /// </summary>
        public static Rect BaseFrame { get; } = new Rect(0.0d, 0.0d, DEFAULT_BASE_FRAME_WIDTH, DEFAULT_BASE_FRAME_HEIGHT);

        /// <summary>
        /// The scale for normalized content.
        /// </summary>
        public static double NormedScale { get; } = DEFAULT_NORMED_SCALE;

        /// <summary>
        /// Gets the dimensionless grid cell height.
        /// </summary>
        public static double GridCellHeight
        {
            get { return DEFAULT_GRID_CELL_HEIGHT; }
        }

        /// <summary>
        /// Gets the dimensionless grid cell width.
        /// </summary>
        public static double GridCellWidth
        {
            get { return DEFAULT_GRID_CELL_WIDTH; }
        }

        /// <summary>
        /// Gets the dimensionless base text size.
        /// </summary>
        public static double BaseTextSize { get; } = 0.025;

        /// <summary>
        /// Gets the dimensionless semi condensed base text size.
        /// </summary>
        public static double SemiCondensedBaseTextSize { get; } = 0.875 * BaseTextSize;

        /// <summary>
        /// Gets the anatomic regions of the box if exists, otherwise the parent regions.
        /// </summary>
        public static string GetAnatomicRegionsOrFallback(string boxRegions, string parentRegions)
        {
            // Whitespace-only box regions count as missing, and a null parent becomes an empty
            // string, so the result is never null. Example: ("  ", "A") gives "A", while ("B",
            // "A") gives "B".
            return string.IsNullOrWhiteSpace(boxRegions) ? parentRegions ?? string.Empty : boxRegions;
        }

        /// <summary>
        /// Gets the matching rectangle of the given rectangles.
        /// </summary>
        public static Rect FitToRoi(IEnumerable<Rect> rectangles)
        {
            var point = default(Point);
            // Null or empty input returns the full base area, from the origin to 1.5 by 1.
            if (rectangles == null)
            {
                return new Rect(point, BaseTotalSize);
            }
            // Reuses the sequence when it already is a list; otherwise it copies it once, so Any
            // and foreach do not enumerate the source twice.
            var r = rectangles as IList<Rect> ?? rectangles.ToList();
            if (!r.Any())
            {
                return new Rect(point, BaseTotalSize);
            }
            // Rect.Empty is the starting point for WPF Union, so the first rectangle becomes the
            // result unchanged.
            var result = Rect.Empty;

            foreach (var rect in r)
            {
                result.Union(rect);
            }
            // The result stays empty only if every input was Rect.Empty, and in that case the full
            // base area is returned.
            if (Rect.Empty != result)
            {
                // Pads by one grid cell on every side, then clamps X and Y to at least 0 and width
                // and height to at most 1.5 and 1. Example: union (0.5, 0.5, 0.2, 0.1) becomes
                // (0.475, 0.475, 0.25, 0.15). Union (0.01, 0, 1.5, 1) becomes (0, 0, 1.5, 1).
                return new Rect(
                    Math.Max(0, result.X - GridCellWidth),
                    Math.Max(0, result.Y - GridCellHeight),
                    Math.Min(BaseTotalSize.Width, result.Width + (2.0 * GridCellWidth)),
                    Math.Min(BaseTotalSize.Height, result.Height + (2.0 * GridCellHeight)));
            }
            return new Rect(point, BaseTotalSize);
        }
    }
}
