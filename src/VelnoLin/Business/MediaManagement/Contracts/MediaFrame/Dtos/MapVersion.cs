namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Dtos
{
    /// <summary>
    /// Version numbers of the persisted frame maps.
    /// </summary>
    public static class MapVersion
    {
        public const int V1 = 1;
    }
}
