/*
 * Holds one settings category's key, display name, order hint, reset flag and three content slots,
 * all set once by the constructor and read-only from outside afterwards.
 */
using VelnoLin.Shell.Contracts.Settings;

namespace VelnoLin.Shell.Settings
{
    public class Category : ICategory
    {
        public string Key { get; private set; }
        public string DisplayName { get; private set; }
        public int OrderHint { get; private set; }
        public bool ResetOnActivation { get; private set; }
        public IContent StationSpecificContent { get; private set; }
        public IContent GlobalContent { get; private set; }
        public IContent UndefinedContent { get; private set; }

        /// <summary>
        /// Internal, so only code in this assembly can build a category; arguments are stored as
        /// given, with no null or duplicate-key checks.
        /// </summary>
        internal Category(string key, string displayName, int orderHint, bool resetOnActivation,
                          IContent stationSpecificContent, IContent globalContent, IContent undefinedContent)
        {
            Key = key;
            DisplayName = displayName;
            OrderHint = orderHint;
            ResetOnActivation = resetOnActivation;

            StationSpecificContent = stationSpecificContent;
            GlobalContent = globalContent;
            UndefinedContent = undefinedContent;
        }
    }
}
