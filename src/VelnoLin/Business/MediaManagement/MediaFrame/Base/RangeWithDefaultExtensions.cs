using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// Provides methods to convert <see cref="RangeWithDefault"/> to various Dtos and back
    /// </summary>
    public static class RangeWithDefaultExtensions
    {

        /// <summary>
        /// Converts a <see cref="RangeWithDefault{T}"/> to a <see cref="RangeWithDefaultDto{T}"/>
        /// </summary>
        /// <typeparam name="T">The Type of the range endpoints</typeparam>
        /// <param name="range">The range to convert</param>
        /// <returns>A Dto containing the same values as the <paramref name="range"/></returns>
        /// <example>
        /// 
        ///     RangeWithDefault&lt;int&gt; &lt;variable&gt; = RangeWithDefault.Of(3, 5, 7);
        ///     RangeWithDefaultDto&lt;int&gt; &lt;variable&gt; = &lt;rangeDto&gt;.ToDto();
        ///     RangeDto&lt;int&gt; &lt;variable2&gt; = &lt;variable1&gt;.ToDto();
        /// 
        /// </example>
        public static RangeWithDefaultDto<T> ToDto<T>(this RangeWithDefault<T> range) where T : System.IComparable<T>
        {
            // Copies the two endpoints and the default value one for one; nothing is validated or
            // clamped here.
            var dto = new RangeWithDefaultDto<T>()
            {
                Maximum = range.Maximum,
                Minimum = range.Minimum,
                DefaultValue = range.DefaultValue
            };
            // Round-trips with FromDto, so a range of 3 to 7 with default 5 returns as the same
            // three values.
            return dto;
        }

        /// <summary>
        /// Converts a Dto containing the endpoints and the default value of a <see cref="RangeWithDefault{T}"/> to a <see cref="RangeWithDefault{T}"/>
        /// </summary>
        /// <typeparam name="T">Type of the range endpoints</typeparam>
        /// <param name="range">The dto containing the endpoints of the range and the default value</param>
        /// <returns>A <see cref="RangeWithDefault{T}"/> with the endpoints and the default value as defined by <paramref name="range"/></returns>
        /// <example>
        /// 
        ///     RangeWithDefault&lt;int&gt; &lt;variable&gt; = RangeWithDefault.Of(3, 5, 7);
        ///     RangeWithDefaultDto&lt;int&gt; &lt;variable2&gt; = &lt;rangeDto&gt;.ToDto();
        ///     variable == variable2.FromDto()
        /// </example>
        public static RangeWithDefault<T> FromDto<T>(this RangeWithDefaultDto<T> range) where T : System.IComparable<T>
        {

            // Argument order is minimum, maximum, default, not the field order of the DTO; any
            // check on the values happens inside RangeWithDefault.Of.
            return RangeWithDefault.Of(range.Minimum, range.Maximum, range.DefaultValue);

        }

    }

}
