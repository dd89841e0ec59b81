/*
 * Decides whether two patient models describe the same person by first name, last name and
 * calendar day of birth.
 */
using System.Collections.Generic;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.IntegrationTesting;

namespace Evvovik.ImportModule.Comparer
{
  public class IPatientModelComparer : IEqualityComparer<IPatientModel>
  {
    public bool Equals(IPatientModel x, IPatientModel y)
    {
      Assert.AssertNotNull(x);
      Assert.AssertNotNull(y);

      // Equality compares first name, last name and birth date (day only) directly.
      return x.FirstName == y.FirstName
        && x.LastName == y.LastName
        && x.BirthDate.GetValueOrDefault().Date == y.BirthDate.GetValueOrDefault().Date;
    }

    /// <summary>
    /// Hashes a "|"-joined key of the same three fields, so models that Equals accepts share a
    /// hash; a missing birth date counts as DateTime's default day.
    /// </summary>
    public int GetHashCode(IPatientModel obj)
    {
      return (obj.FirstName + "|" + obj.LastName + "|" + obj.BirthDate.GetValueOrDefault().Date).GetHashCode();
    }
  }
}
