namespace VelnoLin.Fundamentals.Contracts.CommandProcessing
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Executes commands asynchronously, chosen by the command's type.
    /// </summary>
    public interface IAsyncCommandService
    {
        Task ExecuteAsync<TCommand>(TCommand command, CancellationToken cancellationToken) where TCommand : ICommand;
    }
}
