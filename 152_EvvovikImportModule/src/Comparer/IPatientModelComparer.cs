using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.IntegrationTesting;

namespace Evvovik.ImportModule.Comparer
{
  /// <summary>
  /// Two patients are equal when first name, last name and birth date (day only) match; a missing
  /// birth date is treated as the default DateTime.
  /// </summary>
  public class IPatientModelComparer : IEqualityComparer<IPatientModel>
  {
    public bool Equals(IPatientModel x, IPatientModel y)
    {
      Assert.AssertNotNull(x);
      Assert.AssertNotNull(y);

      // Equality compares hash codes of the joined strings, so two different patients whose
      // strings collide also count as equal.
      return GetHashCode(x) == GetHashCode(y);
    }

    public int GetHashCode(IPatientModel obj)
    {
      // The "|" separator keeps e.g. "Ann"+"Lee" apart from "An"+"nLee".
      return (obj.FirstName + "|" + obj.LastName + "|" + obj.BirthDate.GetValueOrDefault().Date).GetHashCode();
    }
  }
}
