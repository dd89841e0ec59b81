namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
    /// A query list whose elements and sub lists are joined by 'and'.
    /// </summary>
    public interface IAndQueryList : IQueryList
    {
    }
}
