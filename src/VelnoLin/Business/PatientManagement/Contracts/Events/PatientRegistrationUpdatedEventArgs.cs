/*
 * Describes an update to a patient by Guid with lazily loaded new and old models; it has no
 * trigger and is not a selective payload.
 */
using System;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientRegistrationUpdatedEventArgs
    {
        private readonly Lazy<IPatientModel> _newModel;
        private readonly Lazy<IPatientModel> _oldModel;

        public IPatientModel NewModel => _newModel.Value;

        public IPatientModel OldModel => _oldModel.Value;

        public Guid PatientGuid { get; }

        /// <summary>
        /// Argument order is new model, then old.
        /// </summary>
        public PatientRegistrationUpdatedEventArgs(Guid patientGuid, Lazy<IPatientModel> newModel, Lazy<IPatientModel> oldModel)
        {
            this.PatientGuid = patientGuid;
            this._newModel = newModel;
            this._oldModel = oldModel;
        }
    }
}
