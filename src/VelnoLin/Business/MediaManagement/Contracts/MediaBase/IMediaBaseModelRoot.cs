using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// This interface specifies the 'root feature' set of operations and properties for media.
    /// This is exactly the same functionality as we know it from IPatientModel or IOrderModel.
    /// 
    /// A media base is a root when it can exist as a standalone node without being linked to a patient or order.
    /// Therefore, when moving Media Elements between patients or orders, there is no need to implicitly copy sub trees (as we would in the patient or order case).
    /// Media roots need to provide comparison information and a way to export the underlying data.
    /// </summary>
    public interface IMediaBaseModelRoot : IMediaBaseModel
    {
        IPatientModel Patient { get; }

        void SetPatient(IPatientModel patientModel);

        /// <summary>
        /// Records that the media was deliberately left without a patient at the given storage
        /// path.
        /// </summary>
        void ConfirmMediaHasNoPatient(string storagePath);
    }
}
