/*
 * Builds legacy patient models from compact DTOs, giving each new model the injected user manager
 * and a patient manager obtained from the factory delegate. No models are cached, so every call
 * returns a new instance.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.PatientManagement
{
    public class PatientLegacyModelFactory : IPatientLegacyModelFactory
    {
        private System.Func<IPatientManager> _patientManagerFactory;
        private IUserManager _userManager;
        private IPatientManager _patientManager;

        public PatientLegacyModelFactory(
            System.Func<IPatientManager> patientManagerFactory,
            IUserManager userManager)
        {
            _patientManagerFactory = patientManagerFactory;
            _userManager = userManager;
        }

        public IPatientLegacyModel GetModel(VelnoLin.Data.Dto.PatientCompactDto dto)
        {
            // The delegate runs only on a call that finds no stored manager, so it is never
            // invoked at construction; later models share the same manager.
            if (_patientManager is null)
            {
                _patientManager = _patientManagerFactory();
            }

            return new PatientLegacyModel(dto, _patientManager, _userManager);
        }
    }
}
