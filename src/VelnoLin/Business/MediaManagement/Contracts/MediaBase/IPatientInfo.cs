/*
 * Light patient data returned by a media summary: GUID, names, insurance number, optional birth
 * date and card ID.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IPatientInfo
    {
        Guid Guid { get; }
        string FirstName { get; }
        string LastName { get; }
        string InsuranceNumber { get; }
        DateTime? BirthDate { get; }
        string CardId { get; }
    }
}
