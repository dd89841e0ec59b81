namespace Evvovik.Business.Sidexis3GApp.Contracts.IXGSettingsManagerModel
{
    public interface IXGSettingsItemHelpText
    {
        string HelpText { get; }

        /// <summary>
        /// TATTLE is our online help system.
        /// </summary>
        string TattleId { get; }
        /// <summary>
        /// Paired with TattleId to locate the help topic in the online help system.
        /// </summary>
        string TattleModule { get; }
    }
}
