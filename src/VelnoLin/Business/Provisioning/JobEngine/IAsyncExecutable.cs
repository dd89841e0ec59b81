using System.Threading.Tasks;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    /// <summary>
    /// Defines an executing artifact that executes an action which has no parameterization
    /// and no return data.
    /// As example a <see cref="JobDescriptor"/> acts as an <see cref="IAsyncExecutable"/> as well as
    /// every <see cref="JobStepDescriptor" />
    /// </summary>
    public interface IAsyncExecutable
    {
        /// <summary>
        /// Executes the action asynchronously.
        /// </summary>
        Task<Response> ExecuteAsync();
    }
}
