namespace VelnoLin.Presentation.Common.Contracts
{
    /// <summary>
    /// Represents a ViewModel caching from the Model.
    /// </summary>
    public interface IViewModel<TModel> : IReadOnlyViewModel<TModel> where TModel : class
    {
        /// <summary>
        /// Gets or sets the Model.
        /// </summary>
        new TModel Model { get; set; }
    }
}
