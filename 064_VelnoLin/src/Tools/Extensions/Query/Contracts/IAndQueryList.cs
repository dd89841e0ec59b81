namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
<<<<<<< HEAD
    /// A query list whose elements must all match (<see cref="QueryListType.And"/>).
=======
    /// A query list whose elements and sub lists are joined by 'and'.
>>>>>>> w4-media3
    /// </summary>
    public interface IAndQueryList : IQueryList
    {
    }
}
