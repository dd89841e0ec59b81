namespace VelnoLin.Shell.Widgets.Contracts.Toolbar
{
    /// <summary>
    /// Hands the widgets a collect policy collects on to the toolbar model.
    /// </summary>
    public interface IWidgetController
    {
    }
}
