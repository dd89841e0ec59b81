using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.UI
{
    /// <summary>
    /// A grid that gives scenes a bounded size when the layout constraint is infinite.
    /// </summary>
    public class ExpansiveGrid : Grid
    {
        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof (ExpansiveGrid));
        /// <summary>
        /// Shared by all instances and only ever incremented, so instance numbers start at 1 and
        /// are never reused.
        /// </summary>
        private static int _instanceCount;

        private const double EXPANSION_RESIZING_FACTOR = 128d;

        /// <summary>
        /// This is for debug information. This sets the unique identifier of instances.
        /// </summary>
        private readonly int _instanceNo;

        public ExpansiveGrid()
        {
            // Interlocked keeps numbers unique even if grids are built on more than one thread.
            _instanceNo = Interlocked.Increment(ref _instanceCount);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return base.ArrangeOverride(arrangeSize);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Children must still be measured so they can be arranged later, but their desired
            // size is ignored here.
            base.MeasureOverride(constraint);
            double width = constraint.Width, height = constraint.Height;
            // An infinite constraint, as inside a ScrollViewer or a StackPanel, would otherwise
            // return infinity, which WPF rejects as a desired size. Each axis falls back to at
            // most 128, further capped by the maximum render size; a finite constraint is returned
            // unchanged.
            if (double.IsInfinity(constraint.Width))
            {
                width = System.Math.Min(EXPANSION_RESIZING_FACTOR, SceneExtensions.MaximumRenderSize.Width);
            }
            if (double.IsInfinity(constraint.Height))
            {
                height = System.Math.Min(EXPANSION_RESIZING_FACTOR, SceneExtensions.MaximumRenderSize.Height);
            }

            return new Size(width, height);
        }
    }
}
