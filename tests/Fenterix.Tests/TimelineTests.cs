using System;
using System.Reflection;
using Xunit;

namespace Fenterix.Tests
{
    public class TimelineTests
    {
        /// <summary>
        /// The front of a coverflow, as CoverflowControl lays it out through CoverflowHelper (WPF-free
        /// index rule, reached by reflection since the helper is internal): an item taken from the left
        /// stack becomes the first of the six front items, one from the right stack the last; the front
        /// never runs past the last item, and a selection past the end falls back to the whole front
        /// from the first item.
        /// </summary>
        [Fact]
        public void TheCoverflowFrontStartsAtAnItemFromTheLeftAndEndsAtAnItemFromTheRight()
        {
            var helper = typeof(IEnumerableExtensions).Assembly.GetType("Evvovik.Sidexis.Presentation.Common.MediaTimeline.CoverflowHelper", true);
            var position = typeof(IEnumerableExtensions).Assembly.GetType("Evvovik.Sidexis.Presentation.Common.MediaTimeline.Position", true);
            var left = Enum.Parse(position, "Left");
            var right = Enum.Parse(position, "Right");
            Func<string, int, int, object, int> call = (name, count, selected, side) =>
                (int)helper.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { count, selected, 6, side });

            Assert.Equal(2, call("GetFrontStartingIndex", 20, 2, left));
            Assert.Equal(7, call("GetFrontEndingIndex", 20, 2, left));
            Assert.Equal(3, call("GetFrontStartingIndex", 20, 8, right));
            Assert.Equal(8, call("GetFrontEndingIndex", 20, 8, right));
            Assert.Equal(9, call("GetFrontEndingIndex", 10, 7, left));
            Assert.Equal(0, call("GetFrontStartingIndex", 10, 11, left));
            Assert.Equal(9, call("GetFrontEndingIndex", 10, 11, left));
        }
    }
}
