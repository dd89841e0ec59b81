/*
 * Holds a patient's identity fields, fixed by the constructor, plus two pregnancy fields that stay
 * settable afterwards.
 */
#region

using VelnoLin.Tools;
using System;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  public struct PatientSnapshot
  {
    #region Constructors

    public PatientSnapshot(int key, Guid guid, string firstName, string lastName, DateTime? birthDate, Sex sex)
    {
      // Assigning the default first starts every field at zero, so the pregnancy fields begin as
      // false and 0.
      this = new PatientSnapshot();
      Key = key;
      Guid = guid;
      FirstName = firstName;
      LastName = lastName;
      Sex = sex;
      BirthDate = birthDate;
    }

    #endregion

    #region Properties

    public Guid Guid { get; }
    public int Key { get; }
    public string FirstName { get; }
    public string LastName { get; }
    public Sex Sex { get; }
    public DateTime? BirthDate { get; }

    /// <summary>
    /// Since this is a struct, setting this on a copy leaves the original unchanged.
    /// </summary>
    public bool IsPatientPregnant { get; set; }

    public int WeekOfPregnancy { get; set; }

    #endregion
  }
}
