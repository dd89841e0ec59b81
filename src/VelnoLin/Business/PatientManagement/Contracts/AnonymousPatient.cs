/*
 * Supplies a fixed patient whose identity, name, sex and birth date are constants and whose state
 * cannot change. Demographic getters return constants or null, while the entry date, insurance,
 * media and image members throw FenterixNotAllowedException. The read-only-view members near the
 * end forward to the demographic ones, so Gender, BirthPlace and the attending-doctor lookups
 * agree with Sex, Birthplace and AttendingDoctorModel. Equality looks only at the constant Guid,
 * so any two instances compare equal.
 */
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.PatientManagement.Contracts
{
  /// <summary>
  /// A fixed read-only patient. Every setter throws FenterixNotAllowedException, and so do the getters
  /// for entry date, insurance number, latest media date, patient image and X-ray flag. Callers
  /// must detect this type before touching those members.
  /// </summary>
  public class AnonymousPatient : IPatientModel, IIdentifyable
  {
    #region Constructors

    public AnonymousPatient()
    {
// ReSharper disable once UnusedVariable
#pragma warning disable 219
      var test = PropertyChanged;
#pragma warning restore 219
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// A new Guid is parsed on each read, but the value never changes, so Equals matches every
    /// instance of this class and any other IPatientModel that reports the same Guid.
    /// </summary>
    public Guid Guid => new Guid("DEC114F9-FA35-4B26-9927-D5C3D31D9CA6");

    public int Key => int.MaxValue;

    /// <summary>
    /// This stays true because no member can save or change the instance.
    /// </summary>
    public bool IsTransient => true;

    public bool IsDeleted => false;

    public string LastName { get => "Anonymous"; set => throw new FenterixNotAllowedException(); }

    public string FirstName { get => "Patient"; set => throw new FenterixNotAllowedException(); }

    public string Birthplace { get => null; set => throw new FenterixNotAllowedException(); }

    /// <summary>
    /// Each read builds a new 1970-01-01 value with unspecified Kind.
    /// </summary>
    public DateTime? BirthDate { get => new DateTime(1970, 1, 1); set => throw new FenterixNotAllowedException(); }

    public Sex Sex { get => Sex.Unknown; set => throw new FenterixNotAllowedException(); }

    public bool HasPatientImage => false;

    public Task<bool> GetHasPatientImageAsync()
    {
      // This queues work on the thread pool, while the TryGet async methods below return completed
      // tasks.
      return Task<bool>.Run(() => false);
    }

    public bool GetHasPatientImage()
    {
      return false;
    }

    public bool CanEditPatientData => false;

    public string CardId { get => null; set => throw new FenterixNotAllowedException(); }

    public bool IsCardIdExternal { get => false; set => throw new FenterixNotAllowedException(); }

    public string ExternalPatientId { get => null; set => throw new FenterixNotAllowedException(); }

    public string InternalCardId { get => null; set => throw new FenterixNotAllowedException(); }

    public IUserModel AttendingDoctorModel { get => null; set => throw new FenterixNotAllowedException(); }

    public DateTime EntryDate { get => throw new FenterixNotAllowedException(); set => throw new FenterixNotAllowedException(); }

    public string InsuranceNumber { get => throw new FenterixNotAllowedException(); set => throw new FenterixNotAllowedException(); }

    public DateTime? LatestMediaDate { get => throw new FenterixNotAllowedException(); set => throw new FenterixNotAllowedException(); }
    public MemoryStream PatientImage { get => throw new FenterixNotAllowedException(); set => throw new FenterixNotAllowedException(); }

    public Task<MemoryStream> GetPatientImageAsync()
    {
      // Not an async method, so the exception is thrown at the call, before any task exists to
      // await.
      throw new FenterixNotAllowedException();
    }

    public MemoryStream GetPatientImage()
    {
      throw new FenterixNotAllowedException();
    }

    public bool HasXRayImages => throw new FenterixNotAllowedException();

    /// <summary>
    /// There is no image to release, so this does nothing and does not throw.
    /// </summary>
    public void SetPatientImageUnloaded()
    {
    }

    // The members of the read-only patient view, under its own names.

    public Sex Gender => Sex;

    public string BirthPlace => Birthplace;

    /// <summary>
    /// This is null to match AttendingDoctorModel, which also returns null.
    /// </summary>
    public int? AttendingDoctorId => null;

    public IUserModel TryGetAttendingDoctor()
    {
      // This always returns null, because the AttendingDoctorModel getter returns a constant null.
      return AttendingDoctorModel;
    }

    public Task<IUserModel> TryGetAttendingDoctorAsync(CancellationToken cancellationToken = default)
    {
      // The task is already complete and the cancellation token is never checked.
      return Task.FromResult(TryGetAttendingDoctor());
    }

    /// <summary>
    /// There is no image to find.
    /// </summary>
    public MemoryStream TryGetPatientImage()
    {
      return null;
    }

    public Task<MemoryStream> TryGetPatientImageAsync(CancellationToken cancellationToken = default)
    {
      // The task completes at once with null, so callers can await it without a guard.
      return Task.FromResult(TryGetPatientImage());
    }

    /// <summary>
    /// Like <see cref="HasXRayImages"/>, the media of the anonymous patient are not to be asked for.
    /// </summary>
    public bool GetHasDisplayableMedia(bool includeDeleted = false)
    {
      // TryGetPatientImage returns null, but this method throws instead, so callers must catch the
      // exception or test for this type first.
      throw new FenterixNotAllowedException();
    }

    public Task<bool> GetHasDisplayableMediaAsync(bool includeDeleted = false, CancellationToken cancellationToken = default)
    {
      throw new FenterixNotAllowedException();
    }

    /// <summary>
    /// A null argument gives false, and otherwise only the two Guids are compared.
    /// </summary>
    public bool Equals(IPatientModel other)
    {
      return other != null && other.Guid == Guid;
    }

    #endregion Properties

    #region Events

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion Events
  }
}
