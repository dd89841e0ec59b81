namespace VelnoLin.Presentation.Common.Contracts.Commands
{
    /// <summary>
    /// Marks the argument objects that UI commands are executed with.
    /// </summary>
    public interface IFenterixUICommandArg
    {
    }
}
