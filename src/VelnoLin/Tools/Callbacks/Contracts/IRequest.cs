namespace VelnoLin.Tools.Callbacks.Contracts
{
    /// <summary>Marks a request that is queued and answered later through a callback.</summary>
    public interface IRequest
    {
    }
}
