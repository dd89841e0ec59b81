/*
 * Null-object content that CategoryViewModel selects when a content is deselected. Save, Reset and
 * Close do nothing; it reports unmodified, valid and no restart, its setters discard values, and
 * it never raises PropertyChanged.
 */
namespace Evvovik.SettingsExplorer.Client
{
    using System.ComponentModel;
    using System.Windows.Controls;
    using VelnoLin.Shell.Contracts.Settings;

    internal class EmptyContent : IContent, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Save()
        {

        }

        public void Reset()
        {

        }

        public void Close()
        {
        }

        public object View
        {
            // Each read builds a new Control, so two reads never return the same view instance.
            get { return new Control(); }
        }

        public bool IsModified
        {
            get { return false; }
            set { }
        }

        public bool IsValid
        {
            get { return true; }
        }

        public string ValidationError
        {
            get { return string.Empty; }
            set { }
        }

        public bool IsRestartRequired
        {
            get { return false; }
            set { }
        }
    }
}
