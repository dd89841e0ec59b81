namespace VelnoLin.Presentation.Common.Contracts
{
    /// <summary>
    /// Represents a View containing a ViewModel.
    /// </summary>
    public interface IView<TViewModel> where TViewModel : class
    {
        /// <summary>
        /// Gets or sets the ViewModel.
        /// </summary>
        TViewModel ViewModel { get; set; }
    }
}
