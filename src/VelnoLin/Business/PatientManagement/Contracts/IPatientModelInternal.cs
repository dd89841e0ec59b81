/*
 * Patient contract with a settable Guid and PatientDto, plus save, delete, undelete, a media count
 * and cloning to an IPatientModel.
 */
using VelnoLin.Data.Dto;
using System;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  public interface IPatientModelInternal
  {
    #region Properties

    Guid Guid { get; set; }

    PatientDto Patient { get; set; }

    DateTime? LatestMediaDate { get; set; }

    #endregion Properties

    #region Methods

    void Save();

    void Delete();

    void Undelete();

    int GetPatientMediaCount(bool includeDeleted);

    IPatientModel Clone();

    #endregion Methods
  }
}
