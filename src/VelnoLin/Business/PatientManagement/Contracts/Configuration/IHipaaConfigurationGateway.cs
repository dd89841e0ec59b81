/*
 * Reads the current HipaaConfiguration either blocking or as a task; the async form takes an
 * optional cancellation token defaulting to none.
 */
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.Contracts.Configuration
{
    public interface IHipaaConfigurationGateway
    {
        HipaaConfiguration GetHipaaConfiguration();

        Task<HipaaConfiguration> GetHipaaConfigurationAsync(CancellationToken cancellationToken = default);
    }
}
