using System;
using System.Linq;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Data.DeviceManagement;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The device service (VelnoLin.Data.DeviceManagement) as the standalone server configuration registers it, on the SQLite database of
    /// <see cref="DataLayerSqliteTests"/>: devices and their hardware sets stored and read back, deleted and restored.
    /// </summary>
    [Collection("SQLite data layer")]
    public class DeviceLayerTests
    {
        private readonly DeviceService _deviceService;

        public DeviceLayerTests()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            _deviceService = new DeviceService(new DeviceServiceRepositoryFactory(new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance())));
        }

        [Fact]
        public void AddedDeviceIsReadBackByUidGuidAndType()
        {
            var uid = "SN-" + Guid.NewGuid().ToString("N");
            var added = _deviceService.AddDevice(new NewDeviceInfo(uid, "IntraoralSensor"));

            Assert.Equal(uid, _deviceService.TryGetDeviceByUid(uid).DeviceUid);
            Assert.Equal(uid, _deviceService.TryGetDeviceByGuid(added.Guid).DeviceUid);
            Assert.Contains(_deviceService.GetDevices("IntraoralSensor"), device => device.Guid == added.Guid);
            Assert.DoesNotContain(_deviceService.GetDevices("Panoramic"), device => device.Guid == added.Guid);
            Assert.Null(_deviceService.TryGetDeviceByUid("SN-unknown"));
        }

        [Fact]
        public void DeletingDeviceDeletesItsHardwareSetsAndUndeleteRestoresTheDevice()
        {
            var uid = "SN-" + Guid.NewGuid().ToString("N");
            var device = _deviceService.AddDevice(new NewDeviceInfo(uid, "Panoramic"));
            var setName = "Set-" + Guid.NewGuid().ToString("N");
            var hardwareSet = _deviceService.AddHardwareSet(new NewHardwareSetInfo { Name = setName, Device = device.Guid });

            _deviceService.DeleteDevice(device.Guid);

            Assert.False(_deviceService.DeviceExists(device.Guid));
            Assert.True(_deviceService.DeviceExists(device.Guid, includeDeleted: true));
            Assert.DoesNotContain(_deviceService.GetHardwareSets(), set => set.Guid == hardwareSet.Guid);
            Assert.Contains(_deviceService.GetHardwareSets(includeDeleted: true), set => set.Guid == hardwareSet.Guid);

            _deviceService.UndeleteDevice(device.Guid);

            Assert.True(_deviceService.DeviceExists(device.Guid));
        }
    }
}
