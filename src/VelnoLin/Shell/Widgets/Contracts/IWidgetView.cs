namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// A view showing one widget; the toolbar orders and groups views by their view model.
    /// </summary>
    public interface IWidgetView
    {
        /// <summary>
        /// The view model the view shows.
        /// </summary>
        IWidgetViewModel ViewModel { get; set; }
    }
}
