namespace VelnoLin.Tools.Extensions.Query.Contracts
{
    /// <summary>
<<<<<<< HEAD
    /// A query list of which one element must match (<see cref="QueryListType.Or"/>).
=======
    /// A query list whose elements and sub lists are joined by 'or'.
>>>>>>> w4-media3
    /// </summary>
    public interface IOrQueryList : IQueryList
    {
    }
}
