namespace Evvovik.Api.Planning.V3.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// The data that a workspace's session persistence hands back to be stored with the session.
    /// </summary>
    internal class WorkspacePersistenceDto
    {
        public WorkspacePersistenceDto()
        {
        }

        public WorkspacePersistenceDto(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; set; }
    }
}
