using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Interface for <see cref="IDeviceModel"/>s that implement the 
    /// <see cref="IDeviceModel.AcquisitionMask"/>.
    /// </summary>
    public interface IDeviceModelWithView : IDeviceModel
    {
        /// <summary>
        /// When true the <see cref="IDeviceModel.AcquisitionMask"/> will not be embedded into the
        /// standard acquisition frontend, but take over the whole view.
        /// </summary>
        bool UseWholeSpaceForAcquisitionView { get; }

        /// <summary>
        /// Method is called before starting an acquisition.
        /// </summary>
        AcquisitionContext CreateContext(IOrderModel orderModel, IPatientModel patientModel);

        /// <summary>
        /// Method is called before starting an acquisition in the viewset view.
        /// </summary>
        AcquisitionContext CreateViewsetContext(IOrderModel orderModel, IPatientModel patientModel, IScanModel viewsetScan, int orderPosition);
    }
}
