/*
 * Carries a patient's identity and card details as read-only values behind IPatientInfo.
 * MediaSummary keeps one of these objects optionally and reads its Guid for PatientGuid.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.MediaBase;

internal class PatientInfo : IPatientInfo
{
    private readonly Guid _guid;
    private readonly string _firstName;
    private readonly string _lastName;
    private readonly string _insuranceNumber;
    private readonly DateTime? _birthDate;
    private readonly string _cardId;
    private readonly bool _isCardIdExternal;

    /// <summary>
    /// Stores each argument as given, without validation or null checks, so the string properties
    /// can return null if null was passed in.
    /// </summary>
    public PatientInfo(Guid guid, string firstName, string lastName, string insuranceNumber, DateTime? birthDate, string cardId, bool isCardIdExternal)
    {
        _guid = guid;
        _firstName = firstName;
        _lastName = lastName;
        _insuranceNumber = insuranceNumber;
        _birthDate = birthDate;
        _cardId = cardId;
        _isCardIdExternal = isCardIdExternal;
    }

    public Guid Guid => _guid;
    public string FirstName => _firstName;
    public string LastName => _lastName;
    public string InsuranceNumber => _insuranceNumber;
    public DateTime? BirthDate => _birthDate;
    public string CardId => _cardId;
    public bool IsCardIdExternal => _isCardIdExternal;
}
