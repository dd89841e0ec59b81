namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Identifies the orientation of the page(s) being configured.
    /// </summary>
    public enum PageOrientation
    {
        /// <summary>
        /// Default value; it means "you choose depending on the printer".
        /// </summary>
        Auto,

        /// <summary>
        /// The page orientation is set to portrait.
        /// </summary>
        Portrait,

        /// <summary>
        /// The page orientation is set to landscape.
        /// </summary>
        Landscape
    }
}
