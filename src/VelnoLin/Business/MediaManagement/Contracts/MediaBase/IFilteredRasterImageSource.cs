namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Marks an "IFenterixDataFilter" which also provides a media raw image source that should be used by any filter (no matter whether view or data).
    /// </summary>
    public interface IFilteredRasterImageSource : IFenterixDataFilter, IRasterImageSource
    {
        /// <summary>
        /// Serialized parameters; updating them changes the source seen by every filter.
        /// </summary>
        string DataFilterParameters { get; }
        void UpdateDataFilterParameters(string dataFilterParameters);

        /// <summary>
        /// The data filter whose output this source provides.
        /// </summary>
        Filters.IDataFilterDescription DataFilter { get; }
    }
}
