/*
 * Loads the global LastMediaConfiguration from the categorized configuration source and keeps it
 * in LastMediaConfigOptions. It can reload that value synchronously or on a background task.
 */
using System.Threading.Tasks;
using Evvovik.Business.PatientManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.PatientManagement
{
    public class LastMediaConfigModel : ILastMediaConfigModel
    {
        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;

        public LastMediaConfigModel(IFenterixCategorizedConfiguration fenterixConfiguration)
        {
            _fenterixConfiguration = fenterixConfiguration;

            // Loading in the constructor means LastMediaConfigOptions is already populated when
            // construction finishes, so readers never see it unset unless the load itself returns
            // nothing.
            LoadConfiguration();
        }

        public LastMediaConfiguration LastMediaConfigOptions { get; private set; }

        public void LoadConfiguration()
        {
            LastMediaConfigOptions = _fenterixConfiguration.LoadGlobalConfigurationFor<LastMediaConfiguration>();
        }

        public Task<LastMediaConfiguration> LoadLastMediaConfigOptionsAsync()
        {
            // The reload runs on a thread-pool thread and writes the shared property, so
            // synchronous readers also see the refreshed value once the task completes.
            return Task.Run(() =>
            {
                LoadConfiguration();
                return LastMediaConfigOptions;
            });
        }
    }
}
