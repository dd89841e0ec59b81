using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Base of the device models: a device names itself, its state and its media; by default it is no
    /// X-ray device, supports no particular scan mode, keeps its state as it is on refresh, and has no
    /// default media.
    /// </summary>
    public abstract class DeviceModelBase : NotifyPropertyChangedBase, IDeviceModel
    {
        public abstract string Name { get; }

        public virtual string Location => string.Empty;

        public abstract Uri PreviewImage { get; }

        public abstract IDeviceState CurrentState { get; }

        public virtual bool IsXRayDevice => false;

        public virtual void RefreshCurrentState()
        {
        }

        public abstract bool CheckAvailability(IOrderModel orderModel);

        public virtual bool SupportsScanMode(ScanMode requestedScanMode)
        {
            return false;
        }

        public virtual void DoScan(IOrderModel orderModel, IPatientModel patientModel)
        {
            throw new NotSupportedException(Name + " starts no scan of its own.");
        }

        public virtual IMediaBaseDescriptorModel GetDefaultMedia()
        {
            return null;
        }

        public abstract IList<IMediaBaseDescriptorModel> GetSupportedMedia();

        public abstract int GetRequiredSpace(string descriptorLogicalName);
    }
}
