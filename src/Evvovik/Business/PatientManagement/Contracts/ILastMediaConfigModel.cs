using System.Threading.Tasks;

namespace Evvovik.Business.PatientManagement.Contracts
{
    public interface ILastMediaConfigModel
    {
        /// <summary>
        /// The thresholds as last loaded.
        /// </summary>
        LastMediaConfiguration LastMediaConfigOptions { get; }

        /// <summary>
        /// Returns the threshold settings used to colour the age of a patient's last image.
        /// </summary>
        Task<LastMediaConfiguration> LoadLastMediaConfigOptionsAsync();
    }
}
