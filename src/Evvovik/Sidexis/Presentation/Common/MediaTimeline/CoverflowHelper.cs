using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    internal static class CoverflowHelper
    {
        private const double SPACE_BETWEEN_ITEMS = 0.5;

        /// <summary>
        /// Calculates a position of an item in the center, which depends on a given child items count.
        /// </summary>
        /// <param name="childrenCount">Children count.</param>
        /// <param name="selectedIndex">An index of a selected item in the children collection.</param>
        /// <param name="frontItemsCount">Count of items which will be placed in a front of the center item.</param>
        /// <param name="position">Position of a center element. Either on the left or on the right from a center.</param>
        /// <returns>Index in a children collection, which depends on a parameters.</returns>
        internal static int GetFrontStartingIndex(int childrenCount, int selectedIndex, int frontItemsCount, Position position)
        {
            // An index outside the collection, including IndexOf's -1, falls back to the first item.
            if (selectedIndex < 0 || selectedIndex >= childrenCount) return 0;

            if (position == Position.Left) return selectedIndex;

            // Right placement ends the front range at the selected item. For example,
            // selectedIndex 8 with 6 front items gives a start of 3. A small selectedIndex can
            // give a negative start.
            return selectedIndex - frontItemsCount + 1;
        }

        /// <summary>
        /// Calculates a ending position of a list of front items, which depends on a given child items count.
        /// </summary>
        /// <param name="childrenCount">Children count.</param>
        /// <param name="selectedIndex">An index of a selected item in the children collection.</param>
        /// <param name="frontItemsCount">Count of items which will be placed in a front of the center item.</param>
        /// <param name="position">Position of a center element. Either on the left or on the right from a center.</param>
        /// <returns>Ending index in a front list of items, which depends on a parameters.</returns>
        internal static int GetFrontEndingIndex(int childrenCount, int selectedIndex, int frontItemsCount, Position position)
        {
            if (selectedIndex < 0 || selectedIndex >= childrenCount) return childrenCount - 1;

            if (position == Position.Left)
            {
                var endPosition = selectedIndex + frontItemsCount;

                // Left placement starts at the selected item and is clamped to the last index. For
                // example, 10 items with selected index 7 and 6 front items give an end of 9.
                return (endPosition <= childrenCount) ? endPosition - 1 : childrenCount - 1;
            }

            return selectedIndex;
        }

        internal static void LayoutRightStackItem(ImagePresenterControl imagePresenterControl, int itemPosition, double frontCount, bool animate = true)
        {
            // Positions are capped at 13 so that deep stack items pile up at one spot instead of
            // spreading without bound.
            itemPosition = itemPosition > 13 ? 13 : itemPosition;

            // The right stack sits at negative X. For 6 front items and position 0: -(0 + 4*2 +
            // 0.5) = -8.5, and each further step adds -0.25, up to -11.75 at position 13. Items
            // are turned by -41 degrees about the Y axis.
            var toX = -(SPACE_BETWEEN_ITEMS/2*itemPosition + (frontCount/2 + 1)*2 + SPACE_BETWEEN_ITEMS);
            
            if (animate)
                TuneAnimation(imagePresenterControl, toX, 0, 0, -41);
            else
                SetLayoutWithoutAnimation(imagePresenterControl, toX, 0, 0, -41);
        }

        internal static void LayoutCenterStackItem(ImagePresenterControl imagePresenterControl, int itemPosition, double frontCount, bool animate = true)
        {
            // Front slots are 2.5 apart, starting at (2.5*frontCount - 0.5)/2 - 1. For 6 front
            // items slot 0 is at 6.25 and slot 5 is at -6.25.
            var toX = ((5.0/2*frontCount - SPACE_BETWEEN_ITEMS)/2 - 1) - 5.0/2*itemPosition;

            if (animate)
                TuneAnimation(imagePresenterControl, toX, 0, 0, 0);
            else
                SetLayoutWithoutAnimation(imagePresenterControl, toX, 0, 0, 0);
        }

        internal static void LayoutLeftStackItem(ImagePresenterControl imagePresenterControl, int itemPosition, double frontCount, bool animate = true)
        {
            itemPosition = itemPosition > 13 ? 13 : itemPosition;
            
            // This mirrors the right stack at positive X. For 6 front items, position 1 gives 0.25
            // + 0.25 + 8 = 8.5. Items are turned by +41 degrees.
            var toX = SPACE_BETWEEN_ITEMS/2*itemPosition + SPACE_BETWEEN_ITEMS/2 + (frontCount/2 + 1)*2;
            
            if (animate)
                TuneAnimation(imagePresenterControl, toX, 0, 0, 41);
            else
                SetLayoutWithoutAnimation(imagePresenterControl, toX, 0, 0, 41);
        }

        /// <summary>
        /// Removes any running animation on these properties so that these local values take effect.
        /// </summary>
        private static void SetLayoutWithoutAnimation(ImagePresenterControl target, double toX, double toY, double toZ, double toAngle)
        {
            target.TranslateTransformation.BeginAnimation(TranslateTransform3D.OffsetXProperty, null);
            target.TranslateTransformation.BeginAnimation(TranslateTransform3D.OffsetYProperty, null);
            target.TranslateTransformation.BeginAnimation(TranslateTransform3D.OffsetZProperty, null);
            target.RotateTransformation.BeginAnimation(RotateTransform3D.RotationProperty, null);

            target.TranslateTransformation.OffsetX = toX;
            target.TranslateTransformation.OffsetY = toY;
            target.TranslateTransformation.OffsetZ = toZ;

            target.RotateTransformation.Rotation = new AxisAngleRotation3D(new Vector3D(0, 1, 0), toAngle);
        }

        /// <summary>
        /// Tunes the animation for an element by his type depending on arguments.
        /// </summary>
        /// <param name="target">The target element.</param>
        /// <param name="toX">X-axis target translation value.</param>
        /// <param name="toY">Y-axis target translation value.</param>
        /// <param name="toZ">Z-axis target translation value.</param>
        /// <param name="toAngle">Target angle.</param>
        private static void TuneAnimation(ImagePresenterControl target, double toX, double toY, double toZ, double toAngle)
        {
            var translateTransformXAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(.5),
                To = toX,
                DecelerationRatio = .5
            };
            
            target.TranslateTransformation.BeginAnimation(TranslateTransform3D.OffsetXProperty, translateTransformXAnimation);

            var translateTransformYAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(.5),
                To = toY,
                DecelerationRatio = .5
            };
            
            target.TranslateTransformation.BeginAnimation(TranslateTransform3D.OffsetYProperty, translateTransformYAnimation);

            var translateTransformZAnimation = new DoubleAnimation
            {
                Duration = TimeSpan.FromSeconds(.5),
                To = toZ,
                DecelerationRatio = .5
            };
            
            target.TranslateTransformation.BeginAnimation(TranslateTransform3D.OffsetZProperty, translateTransformZAnimation);

            var rotationAnimation = new Rotation3DAnimation
            {
                Duration = TimeSpan.FromSeconds(.5),
                To = new AxisAngleRotation3D(new Vector3D(0, 1, 0), toAngle),
                DecelerationRatio = .5
            };
            
            target.RotateTransformation.BeginAnimation(RotateTransform3D.RotationProperty, rotationAnimation);
        }
    }
}
