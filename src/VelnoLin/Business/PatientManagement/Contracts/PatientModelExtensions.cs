/*
 * Builds a PatientInfo from a model's first and last name, birth date, card id and
 * card-id-external flag, leaving out gender and birthplace.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public static class PatientModelExtensions
    {
        public static PatientInfo GetPatientInfo(this IPatientModel patientModel)
        {
            return new PatientInfo(patientModel.FirstName, patientModel.LastName, patientModel.BirthDate, patientModel.CardId, patientModel.IsCardIdExternal);
        }
    }
}
