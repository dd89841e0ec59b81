using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// An acquisition device as the device manager lists it: its name, location, icon and state, the
    /// media it acquires, and the scan it starts for an order.
    /// </summary>
    public interface IDeviceModel : INotifyPropertyChanged
    {
        string Name { get; }

        string Location { get; }

        Uri PreviewImage { get; }

        IDeviceState CurrentState { get; }

        bool IsXRayDevice { get; }

        void RefreshCurrentState();

        bool CheckAvailability(IOrderModel orderModel);

        bool SupportsScanMode(ScanMode requestedScanMode);

        void DoScan(IOrderModel orderModel, IPatientModel patientModel);

        IMediaBaseDescriptorModel GetDefaultMedia();

        IList<IMediaBaseDescriptorModel> GetSupportedMedia();

        /// <summary>
        /// Gets the storage space that one medium of the given descriptor needs.
        /// </summary>
        int GetRequiredSpace(string descriptorLogicalName);
    }
}
