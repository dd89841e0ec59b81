/*
 * Defines sixteen shared Impediment instances, each built once from a key made of the class name,
 * a dot and the field name. The fields are static and readonly, so every caller refers to the same
 * objects.
 */
using VelnoLin.Fundamentals.Contracts;

namespace VelnoLin.Data.PatientManagement.Contracts;

public class BasicPatientManagementImpediments
{
    /// <summary>
    /// The key string is the only thing that tells these fields apart. If you rename a field,
    /// rename its string too, or the key keeps the old name.
    /// </summary>
    public static readonly Impediment PatientIsNotDeleted = new("BasicPatientManagementImpediments.PatientIsNotDeleted");
    public static readonly Impediment PatientIsDeleted = new("BasicPatientManagementImpediments.PatientIsDeleted");
    public static readonly Impediment PatientIsLocked = new("BasicPatientManagementImpediments.PatientIsLocked");
    public static readonly Impediment NoPatient = new("BasicPatientManagementImpediments.NoPatient");

    /// <summary>
    /// Keep the naming pattern when adding an entry: a field X gets the key
    /// "BasicPatientManagementImpediments.X".
    /// </summary>
    public static readonly Impediment PatientCardIdNotUnique = new("BasicPatientManagementImpediments.PatientCardIdNotUnique");
    public static readonly Impediment PatientDuplicated = new("BasicPatientManagementImpediments.PatientDuplicated");

    public static readonly Impediment FirstNameMissing = new("BasicPatientManagementImpediments.FirstNameMissing");
    public static readonly Impediment FirstNameTooLong = new("BasicPatientManagementImpediments.FirstNameTooLong");
    public static readonly Impediment LastNameMissing = new("BasicPatientManagementImpediments.LastNameMissing");
    public static readonly Impediment LastNameTooLong = new("BasicPatientManagementImpediments.LastNameTooLong");
    public static readonly Impediment CardIdOrBirthDateRequired = new("BasicPatientManagementImpediments.CardIdOrBirthDateRequired");
    public static readonly Impediment InvalidBirthDate = new("BasicPatientManagementImpediments.InvalidBirthDate");
    public static readonly Impediment InvalidCardId = new("BasicPatientManagementImpediments.InvalidCardId");
    public static readonly Impediment CardIdMustNotContainTrailingSpaces = new("BasicPatientManagementImpediments.CardIdMustNotContainTrailingSpaces");
    public static readonly Impediment InvalidEntryDate = new("BasicPatientManagementImpediments.InvalidEntryDate");
    public static readonly Impediment PatientIsExternal = new("BasicPatientManagementImpediments.PatientIsExternal");
}
