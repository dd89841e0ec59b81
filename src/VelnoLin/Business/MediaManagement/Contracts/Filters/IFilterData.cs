namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// The data a view filter reads (input) or writes (output); each filter takes the kind it
    /// works on, e.g. <see cref="IFilterData2D"/>.
    /// </summary>
    public interface IFilterData
    {
    }
}
