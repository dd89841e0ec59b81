namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// Lets a caller choose which settings category opens first.
    /// </summary>
    public interface IPreferredSettings
    {
        /// <summary>
        /// Preferred settings category.
        /// </summary>
        /// <returns>Category key.</returns>
        string PreferredCategory();
    }
}
