namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Specifies the available stacking modes.
    /// </summary>
    public enum StackingMode
    {
        /// <summary>
        /// StackingMode Horizontal
        /// </summary>
        Horizontal,
        /// <summary>
        /// StackingMode Vertical
        /// </summary>
        Vertical,
        /// <summary>
        /// StackingMode Square
        /// </summary>
        Square,
    }
}
