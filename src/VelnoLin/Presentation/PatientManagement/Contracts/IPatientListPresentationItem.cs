using System;
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Virtualization;

namespace VelnoLin.Presentation.PatientManagement.Contracts
{
    /// <summary>
    /// One row of the patient list: a placeholder at its index until its patient is loaded. A copy
    /// (Clone) is a row at the same index with the same patient, as the virtual lists create their rows.
    /// </summary>
    public interface IPatientListPresentationItem : IDataListPresentationItem<IPatientModel>, IDataAttachable<IPatientModel>, ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised when the row's patient has been loaded.
        /// </summary>
        event EventHandler<PatientEventArgs> PatientDataLoaded;

        /// <summary>
        /// The patient of the row; null while it is not loaded.
        /// </summary>
        IPatientModel PatientModel { get; }

        bool IsPatientLoaded { get; }
    }
}
