/*
 * Null-object category used when no real category is selected. It has a fixed key, an empty
 * display name and no contents, and any attempt to assign a content throws
 * InvalidOperationException.
 */
namespace Evvovik.SettingsExplorer.Client
{
    using VelnoLin.Shell.Contracts.Settings;

    internal class EmptyCategory : ICategory
    {
        public string Key
        {
            get { return "EmptyCategory"; }
        }

        public string DisplayName
        {
            get { return string.Empty; }
        }

        public int OrderHint
        {
            get { return 0; }
        }

        public bool ResetOnActivation
        {
            get { return false; }
        }

        public IContent StationSpecificContent
        {
            get { return null; }

            // All three contents stay null, so a CategoryViewModel over this category gets an
            // empty AllContents and every Enabled flag is false.
            set { throw new System.InvalidOperationException(); }
        }

        public IContent GlobalContent
        {
            get { return null; }

            set { throw new System.InvalidOperationException(); }
        }

        public IContent UndefinedContent
        {
            get { return null; }

            set { throw new System.InvalidOperationException(); }
        }
    }
}
