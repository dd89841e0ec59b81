namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// <see cref="MediaWorkspaceDefaultOrderHints"/> provides order hints for not sidexis core specific media workspaces.
    /// More specific mediaworkspaces will replace defaults of less specific workspaces to provide more specific workspace layouts.
    /// </summary>
    public static class MediaWorkspaceDefaultOrderHints
    {
        /// <summary>
        /// Lower values seem to come first: Imaging3D_Direct at 100 comes before LightDesk at 200.
        /// </summary>
        public const int Imaging3D_Direct = 100;
        /// <summary>
        /// MediaCompare has two hints, 150 for high priority and 300 for normal.
        /// </summary>
        public const int MediaCompare_High_Priority = 150;
        public const int LightDesk = 200;
        /// <summary>
        /// Sits just after LightDesk, at 210 against 200.
        /// </summary>
        public const int Imaging3D_Indirect = 210;
        public const int MediaCompare = 300;
    }
}
