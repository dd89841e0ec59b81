namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// The device service under the version 3 API: the same records and rules as <see cref="DeviceService"/>.
    /// </summary>
    public class V3DeviceService : DeviceService, VelnoLin.Api.DeviceService.V3.Types.IDeviceService
    {
        public V3DeviceService(DeviceServiceRepositoryFactory repositoryFactory) : base(repositoryFactory)
        {
        }
    }
}
