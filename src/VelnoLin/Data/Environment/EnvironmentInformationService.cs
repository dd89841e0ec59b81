using VelnoLin.Data.Environment.Contracts;

namespace VelnoLin.Data.Environment
{
    /// <summary>
    /// The server's side of <see cref="IEnvironmentInformationService"/>.
    /// </summary>
    public class EnvironmentInformationService : IEnvironmentInformationService
    {
    }
}
