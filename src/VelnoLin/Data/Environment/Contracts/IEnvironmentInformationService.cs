namespace VelnoLin.Data.Environment.Contracts
{
    /// <summary>
    /// The data service that tells the clients about the server's environment. Its clients reach it over HTTP; no call
    /// of the program asks it anything yet.
    /// </summary>
    public interface IEnvironmentInformationService
    {
    }
}
