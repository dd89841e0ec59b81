namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
    /// A query list of which one element must match (<see cref="QueryListType.Or"/>).
    /// </summary>
    public interface IOrQueryList : IQueryList
    {
    }
}
