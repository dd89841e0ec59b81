/*
 * Matches patient import records on first name, last name and birth day by comparing the same
 * "|"-joined key that the hash uses.
 */
using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.IntegrationTesting;

namespace Evvovik.ImportModule.Comparer
{
  public class PatientImportInfoComparer : IEqualityComparer<PatientImportInfo>
  {
    /// <summary>
    /// Because the names are concatenated, a null name equals an empty one, and a missing birth
    /// date equals DateTime's default day.
    /// </summary>
    public bool Equals(PatientImportInfo x, PatientImportInfo y)
    {
      Assert.AssertNotNull(x);
      Assert.AssertNotNull(y);

      // Equality compares the same key string that the hash is built from.
      return (x.FirstName + "|" + x.LastName + "|" + x.BirthDate.GetValueOrDefault().Date)
        == (y.FirstName + "|" + y.LastName + "|" + y.BirthDate.GetValueOrDefault().Date);
    }

    public int GetHashCode(PatientImportInfo obj)
    {
      return (obj.FirstName + "|" + obj.LastName + "|" + obj.BirthDate.GetValueOrDefault().Date).GetHashCode();
    }
  }
}
