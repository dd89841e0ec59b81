using System;
using System.ComponentModel;
using System.Windows.Input;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.Presentation.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// The back of the patient card: edits the patient that the patient management model holds for editing
    /// (<see cref="IPatientManagementModel.EditPatient"/>); each field reads and writes that patient, and saving or
    /// cancelling is left to the model.
    /// </summary>
    public class PatientEditorViewModel : ViewModelBase<IPatientManagementModel>, IPatientEditorViewModel
    {
        private bool _isEditingBirthDate;

        public PatientEditorViewModel()
        {
            SaveCommand = new FenterixUICommand(() => Model?.SavePatient());
            CancelCommand = new FenterixUICommand(() => Model?.CancelPatientEdit());
        }

        public ICommand SaveCommand { get; }

        public ICommand CancelCommand { get; }

        private IPatientModel Patient => Model?.EditPatient;

        public string LastName { get => Patient?.LastName; set => Edit(p => p.LastName = value); }

        public string FirstName { get => Patient?.FirstName; set => Edit(p => p.FirstName = value); }

        public string ExternalPatientId { get => Patient?.ExternalPatientId; set => Edit(p => p.ExternalPatientId = value); }

        public string InternalCardId { get => Patient?.InternalCardId; set => Edit(p => p.InternalCardId = value); }

        public DateTime? BirthDate { get => Patient?.BirthDate; set => Edit(p => p.BirthDate = value); }

        public string Birthplace { get => Patient?.Birthplace; set => Edit(p => p.Birthplace = value); }

        public Sex Sex { get => Patient?.Sex ?? default(Sex); set => Edit(p => p.Sex = value); }

        public string InsuranceNumber { get => Patient?.InsuranceNumber; set => Edit(p => p.InsuranceNumber = value); }

        public IUserModel AttendingDoctorModel { get => Patient?.AttendingDoctorModel; set => Edit(p => p.AttendingDoctorModel = value); }

        public bool IsEditingBirthDate
        {
            get { return _isEditingBirthDate; }
            set { CompareSetRaiseProperty(ref _isEditingBirthDate, value, () => IsEditingBirthDate); }
        }

        protected override void ModelChanged(IPatientManagementModel oldModel, IPatientManagementModel newModel)
        {
            if (oldModel != null)
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            if (newModel != null)
                newModel.PropertyChanged += OnModelPropertyChanged;
            RaisePropertyChanged(string.Empty);
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Another patient to edit: every field reads anew.
            if (e.PropertyName == nameof(IPatientManagementModel.EditPatient))
                RaisePropertyChanged(string.Empty);
        }

        private void Edit(Action<IPatientModel> edit)
        {
            if (Patient == null)
                return;
            edit(Patient);
            RaisePropertyChanged(string.Empty);
        }
    }
}
