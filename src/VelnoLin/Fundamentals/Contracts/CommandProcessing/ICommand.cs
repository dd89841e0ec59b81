namespace VelnoLin.Fundamentals.Contracts.CommandProcessing
{
    /// <summary>
    /// Marks a command object that an <see cref="IAsyncCommandService"/> executes.
    /// </summary>
    public interface ICommand
    {
    }
}
