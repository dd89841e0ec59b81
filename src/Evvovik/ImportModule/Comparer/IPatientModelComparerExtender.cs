/*
 * Adds an extension that checks two patient models through one shared IPatientModelComparer;
 * EqualsByHash calls its Equals, which compares fields, not hash codes.
 */
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.ImportModule.Comparer
{
  public static class IPatientModelComparerExtender
  {
    public static readonly IPatientModelComparer patientModelComparer = new IPatientModelComparer();

    public static bool EqualsByHash(this IPatientModel instance, IPatientModel reference)
    {
      return patientModelComparer.Equals(instance, reference);
    }
  }
}
