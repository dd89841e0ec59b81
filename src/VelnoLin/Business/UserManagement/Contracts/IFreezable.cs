namespace VelnoLin.Business.UserManagement.Contracts
{
    /// <summary>
    /// Marks a model whose state can be held fixed while it is shared.
    /// </summary>
    public interface IFreezable
    {
    }
}
