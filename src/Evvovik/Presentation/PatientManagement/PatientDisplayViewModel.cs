using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.Presentation.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// View model of the registered patient: passes on the display model's current patient and tells its view when
    /// the display model reports another one.
    /// </summary>
    public class PatientDisplayViewModel : ViewModelBase<IPatientDisplayModel>, IPatientDisplayViewModel
    {
        public IPatientModel CurrentPatient => Model?.CurrentPatient;

        protected override void ModelChanged(IPatientDisplayModel oldModel, IPatientDisplayModel newModel)
        {
            if (oldModel != null)
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            if (newModel != null)
                newModel.PropertyChanged += OnModelPropertyChanged;
            RaisePropertyChanged(() => CurrentPatient);
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => CurrentPatient);
        }
    }
}
