/*
 * Gives API consumers the Guids of all persistent patients, taken from the platform patient
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
  class PatientManagerFacade: IPatientManagerFacade
  {
    private readonly IPatientManager _patientManager;

    public PatientManagerFacade(IPatientManager patientManager)
    {
      _patientManager = patientManager;
    }

    public IEnumerable<Guid> GetPatientGuids()
    {
      // Select is deferred, so the Guids are projected from the patient models only when the
      // caller enumerates the result.
      return _patientManager.GetAllPersistentPatientModels().Select(it => it.Guid);
    }
  }
}
