namespace VelnoLin.Presentation.Model.Selection
{
    /// <summary>
    /// Single is declared first with value 0, so a default-initialized mode is Single.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// Only one MediaAndVersion per Handedness / Input Source
        /// </summary>
        Single,

        /// <summary>
        /// As many MediasAndVersions as the user wants
        /// </summary>
        Multiple
    }
}
