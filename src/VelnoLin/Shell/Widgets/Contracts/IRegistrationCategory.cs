namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// A toolbar a widget is registered for; the catalog hands a widget's categories to the
    /// caller's comparer.
    /// </summary>
    public interface IRegistrationCategory
    {
        /// <summary>
        /// Name of the toolbar category.
        /// </summary>
        string Name { get; }
    }
}
