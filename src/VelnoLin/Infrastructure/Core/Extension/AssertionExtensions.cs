using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Core.Extension
{
    /// <summary>
    /// Assertions that hand the checked value on, so that a lookup can be checked where it is used.
    /// </summary>
    public static class AssertionExtensions
    {
        /// <summary>
        /// Throws as <see cref="Assertion.NotNull(object, string)"/> does when the value is null, and returns it
        /// otherwise.
        /// </summary>
        public static T IsNotNull<T>(this T value) where T : class
        {
            Assertion.NotNull(value, typeof(T).Name);

            return value;
        }
    }
}
