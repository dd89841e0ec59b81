namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
    /// A query list whose elements must all match (<see cref="QueryListType.And"/>).
    /// </summary>
    public interface IAndQueryList : IQueryList
    {
    }
}
