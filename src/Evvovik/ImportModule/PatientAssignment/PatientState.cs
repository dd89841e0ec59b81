/*
 * Where a patient stands relative to the database, including a possible duplicate.
 */
namespace Evvovik.ImportModule.PatientAssignment
{
  public enum PatientState
  {
    Undefined,
    NotInDataBase,
    InDatabase,
    InDatabasePotentialDuplicate,
  }
}
