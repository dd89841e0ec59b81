namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    // Logical names for identification of workspaces.
    // Logical names are used to automatize operations e.g. sort by workspace logical name in workspace activator workflow.
    // See IMediaWorkspaceModel
    public static class MediaWorkspaceLogicalNames
    {
        /// <summary>
        /// These values are matched as strings, so changing one breaks workspace identification.
        /// </summary>
        public const string LightDesk = "Lightdesk";
        public const string Examination3D = "Examination3D";
        /// <summary>
        /// The constant name and its value differ; code must use the value as written.
        /// </summary>
        public const string MediaCompare = "CompareDesk";
    }
}
