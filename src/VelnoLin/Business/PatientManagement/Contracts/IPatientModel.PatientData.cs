using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  /// <summary>
  /// Implementations need not support every member. AnonymousPatient throws FenterixNotAllowedException
  /// from all setters and from several getters.
  /// </summary>
  public partial interface IPatientModel : IFreezable, INotifyPropertyChanged
  {
    /// <summary>
    /// Patient guid
    /// </summary>
    Guid Guid { get; }

    /// <summary>
    /// Primary key (id)
    /// </summary>
    int Key { get; }

    /// <summary>
    /// Gets a value indicating if this instance represents a transient domain object
    /// (i.e. not present in the repository since not yet saved)
    /// </summary>
    /// <remarks>
    /// Used when saving the domain object to determine if an insert or an update is to be performed.
    /// </remarks>
    bool IsTransient { get; }

    /// <summary>
    /// Flag to indicate if the patient has been deleted
    /// </summary>
    bool IsDeleted { get; }

    /// <summary>
    /// Patient last name
    /// </summary>
    string LastName { get; set; }

    /// <summary>
    /// Patient first name
    /// </summary>
    string FirstName { get; set; }

    /// <summary>
    /// Patient birthplace
    /// </summary>
    string Birthplace { get; set; }

    /// <summary>
    /// Patient birthdate
    /// </summary>
    DateTime? BirthDate { get; set; }

    /// <summary>
    /// Patient sex
    /// </summary>
    Sex Sex { get; set; }

    /// <summary>
    /// Flag to indicate if the patient image is set.
    /// This method has a high performance impact if PatientImage is not loaded yet, because the image will be loaded from the database to determine this property.
    /// </summary>
    bool HasPatientImage { get; }

    /// <summary>
    /// Flag to indicate if the patient image is set.
    /// This method has a high performance impact if PatientImage is not loaded yet, because the image will be loaded from the database to determine this property.
    /// </summary>
    Task<bool> GetHasPatientImageAsync();

    /// <summary>
    /// Flag to indicate if the patient image is set.
    /// This method has a high performance impact if PatientImage is not loaded yet, because the image will be loaded from the database to determine this property.
    /// </summary>
    bool GetHasPatientImage();

    /// <summary>
    /// False for AnonymousPatient, whose setters all throw.
    /// </summary>
    bool CanEditPatientData { get; }

    string CardId { get; set; }

    bool IsCardIdExternal { get; set; }

    /// <summary>
    /// The patient's id in an outside system (practice software, HIS): the card id when it is an external one.
    /// </summary>
    string ExternalPatientId { get; set; }

    /// <summary>
    /// The card id given in this program: the card id when it is not an external one.
    /// </summary>
    string InternalCardId { get; set; }

    /// <summary>
    /// AnonymousPatient returns null here, so callers must handle a patient with no attending
    /// doctor.
    /// </summary>
    IUserModel AttendingDoctorModel { get; set; }

    /// <summary>
    /// Non-nullable, unlike BirthDate and LatestMediaDate. AnonymousPatient throws on read.
    /// </summary>
    DateTime EntryDate { get; set; }

    /// <summary>
    /// AnonymousPatient throws on read, so check for it before displaying this value.
    /// </summary>
    string InsuranceNumber { get; set; }

    /// <summary>
    /// Date when the last media was saved to the patient.
    /// </summary>
    DateTime? LatestMediaDate { get; set; }

    /// <summary>
    /// Gets or sets the patient image (ONLY for FACE pictures).
    /// </summary>
    /// <value>The Patient image.</value>
    MemoryStream PatientImage { get; set; }

    /// <summary>
    /// Gets the patient image (ONLY for FACE pictures).
    /// </summary>
    Task<MemoryStream> GetPatientImageAsync();

    /// <summary>
    /// Gets the patient image (ONLY for FACE pictures).
    /// </summary>
    MemoryStream GetPatientImage();

    /// <summary>
    /// AnonymousPatient throws here instead of returning false, unlike HasPatientImage.
    /// </summary>
    bool HasXRayImages { get; }

    /// <summary>
    /// Sets the patient image to null (resets the items source, released the image)
    /// </summary>
    void SetPatientImageUnloaded();
  }
}
