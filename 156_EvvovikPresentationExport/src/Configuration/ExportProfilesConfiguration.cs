using System.Collections.ObjectModel;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Presentation.Export.Configuration
{
    /// <summary>
    /// Holds the export profiles; the collection is get-only, so callers change its contents, never
    /// the instance.
    /// </summary>
    public class ExportProfilesConfiguration : IVersionableConfiguration
    {
        private readonly ObservableCollection<OutputProfile> _outputProfiles;

        public ExportProfilesConfiguration()
        {
            _outputProfiles = new ObservableCollection<OutputProfile>();
        }

        public ObservableCollection<OutputProfile> OutputProfiles
        {
            get { return _outputProfiles; }
        }

        public string TypeIdentifier
        {
            get { return "ExportProfilesConfiguration"; }
        }
    }
}
