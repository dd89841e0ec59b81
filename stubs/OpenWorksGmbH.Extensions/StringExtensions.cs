// A stand-in for the OpenWorksGmbH.Extensions library, written from its one caller in this tree (build/ConfigMigration).
// It does the work for real. Only IsNotNullOrWhiteSpace is here: the caller's IsNotNullOrEmpty on a string binds to
// the project's own IEnumerableExtensions.IsNotNullOrEmpty (src), which does the same for a string.
namespace OpenWorksGmbH.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True when the text has a character that is not white space.
        /// </summary>
        public static bool IsNotNullOrWhiteSpace(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
