using System;
using System.Collections.Generic;
using VelnoLin.Business.DeviceManagement;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Services.Core;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The responses that provisioning steps return. The job engine itself (AsyncJobManager) reports
    /// to the interface through the WPF dispatcher and does not load under Mono.
    /// </summary>
    public class ProvisioningResponseTests
    {
        [Fact]
        public void ABooleanResultCountsAsSuccessOnlyWhenItIsTrue()
        {
            var refused = new Response<bool> { Succeeded = true, Result = false }.ToResponse();
            var granted = new Response<bool> { Succeeded = true, Result = true }.ToResponse();

            Assert.False(refused.Succeeded);
            Assert.True(granted.Succeeded);
        }

        [Fact]
        public void AFailedPrerequisiteCheckCarriesItsCodesTheFailureAndTheProbingLog()
        {
            var probing = new List<string> { "Probing: registry read.", " " };

            Response response = Response.CreateErrorResponse(new ErrorDescriptor(-103, 2), probing, "Previous version '{0}' is not a valid guid.", "x1");

            Assert.False(response.Succeeded);
            Assert.Equal(-103, response.ErrorDescriptor.ComponentCode);
            Assert.Equal(2, response.ErrorDescriptor.ErrorCode);
            Assert.Equal(new[] { HintCategory.Error, HintCategory.Info }, response.Hints.ConvertAll(hint => hint.Category).ToArray());
            Assert.Equal("Previous version 'x1' is not a valid guid.", response.Hints[0].Message);
        }
    }

    /// <summary>
    /// The device manager as the modules use it: a module registers its device, the exposure and home
    /// screens hear of it and list it.
    /// </summary>
    // The device events are the process's (the aggregators share their events): the tests that register devices run in one
    // collection, so that another test's device is never announced here.
    [Collection("SQLite data layer")]
    public class DeviceManagerTests
    {
        private sealed class ImportLikeDevice : DeviceModelBase
        {
            public override string Name => "Import";
            public override Uri PreviewImage => null;
            public override IDeviceState CurrentState => new DeviceStateModel { State = DeviceState.Ready };
            public override bool CheckAvailability(IOrderModel orderModel) => true;
            public override IList<IMediaBaseDescriptorModel> GetSupportedMedia() => new List<IMediaBaseDescriptorModel>();
            public override int GetRequiredSpace(string descriptorLogicalName) => 0;
        }

        [Fact]
        public void ARegisteredDeviceIsAnnouncedAndListedOnceUntilItIsUnregistered()
        {
            var eventAggregator = new FenterixEventAggregator();
            var announced = new List<IDeviceModel>();
            Action<IDeviceModel> subscriber = announced.Add;
            eventAggregator.GetEvent<DeviceRegisteredEvent>().Subscribe(subscriber, FenterixThreadOption.PublisherThread);
            IDeviceManager deviceManager = new DeviceManager(eventAggregator);
            var device = new ImportLikeDevice();
            // A live read-only view: the list read before a device registers (as the exposure's device view holds it) shows it.
            var listed = deviceManager.ExistingDeviceModels;

            deviceManager.RegisterDevice(device);
            deviceManager.RegisterDevice(device);

            Assert.Equal(new IDeviceModel[] { device }, listed);
            Assert.True(((ICollection<IDeviceModel>)listed).IsReadOnly);
            Assert.Equal(new IDeviceModel[] { device }, announced);

            deviceManager.UnregisterDevice(device);

            Assert.Empty(listed);
            eventAggregator.GetEvent<DeviceRegisteredEvent>().Unsubscribe(subscriber);
        }
    }
}
