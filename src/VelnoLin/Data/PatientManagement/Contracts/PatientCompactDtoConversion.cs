/*
 * Maps a full patient record to its compact form as an expression tree. Identity and lifecycle
 * fields are copied from the patient itself, and the name, contact, demographic and assessment
 * fields from its Snapshot. Because it is an Expression rather than a delegate, it can be composed
 * into LINQ queries or compiled for in-memory use.
 */
namespace VelnoLin.Data.PatientManagement.Contracts
{
    using VelnoLin.Data.Dto;
    using System;
    using System.Linq.Expressions;

    public abstract class PatientCompactDtoConversion
    {
        /// <summary>
        /// Every snapshot field is read through x.Snapshot. If the compiled expression runs in
        /// memory on a patient whose Snapshot is null, this throws a NullReferenceException.
        /// </summary>
        public static Expression<Func<PatientDto, PatientCompactDto>> ConvertToCompactDtoExpression = x => new PatientCompactDto
        {
            Id = x.Id,
            PublicIdentifier = x.PublicIdentifier,
            LatestSnapshotId = x.Snapshot.Id,
            LifeCycleStateId = x.LifeCycleStateId,
            Address = x.Snapshot.Address,
            Name = x.Snapshot.Name,
            Telephone = x.Snapshot.Telephone,
            Email = x.Snapshot.Email,
            Gender = x.Snapshot.Gender,
            Category = x.Snapshot.Category,
            Nationality = x.Snapshot.Nationality,
            Occupation = x.Snapshot.Occupation,
            IdentificationNumber = x.Snapshot.IdentificationNumber,
            Birthdate = x.Snapshot.Birthdate,
            InitialAssessmentId = x.Snapshot.InitialAssessmentId,
        };
    }
}
