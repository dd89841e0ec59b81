using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.IntegrationTesting;

namespace Evvovik.ImportModule.Comparer
{
  /// <summary>
  /// Matches import infos by first name, last name and birth date day, the same key as the patient
  /// model comparer.
  /// </summary>
  public class PatientImportInfoComparer : IEqualityComparer<PatientImportInfo>
  {
    public bool Equals(PatientImportInfo x, PatientImportInfo y)
    {
      Assert.AssertNotNull(x);
      Assert.AssertNotNull(y);

      // Equality rests on the string hash, so hash collisions are taken as matches.
      return GetHashCode(x) == GetHashCode(y);
    }

    public int GetHashCode(PatientImportInfo obj)
    {
      return (obj.FirstName + "|" + obj.LastName + "|" + obj.BirthDate.GetValueOrDefault().Date).GetHashCode();
    }
  }
}
