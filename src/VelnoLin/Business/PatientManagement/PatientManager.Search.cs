using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.PatientManagement;

/// <summary>
/// Provides the tooling to search for patients using various patient information.
/// </summary>
public sealed partial class PatientManager : IPatientManager
{
    /// <summary>
    /// Searches for patients that contain matching information the given <paramref name="patientInfo"/>.
    /// </summary>
    /// <param name="patientInfo">All known information about the patient being searched for.</param>
    /// <param name="enforceMatchingCardId">Pass true to ensure the returned record has a matching CardId. This is ignored if the patient info does not contain a card id.</param>
    /// <returns>All patients that contain matching information to the given <paramref name="patientInfo"/>.</returns>
    public async Task<IEnumerable<IPatientModel>> GetPatientsAsync(PatientInfo patientInfo, bool enforceMatchingCardId, CancellationToken cancellationToken = default)
    {
        var query = CreateQuery(patientInfo, enforceMatchingCardId);

        // No cancellation token is passed, so the search runs to completion once started.
        var matches = await _patientCompactDataService.GetPatientsAsync(0, int.MaxValue, query, CancellationToken.None).ConfigureAwait(false);

        // ToArray runs the model mapping once here, so callers enumerating the result several
        // times do not map again.
        return matches.Select(_patientModelFactory.GetModel).ToArray();
    }

    /// <summary>
    /// Gets the patient record that is associated with the given <paramref name="cardId"/>.
    /// </summary>
    /// <param name="cardId">The CardId of the patient being requested.</param>
    /// <param name="allowDeleted">Pass true to permit searching deleted records.</param>
    /// <returns>The patient that has the matching <paramref name="cardId"/> or null.</returns>
    public async Task<IPatientModel?> TryGetPatientByCardIdAsync(string cardId, bool allowDeleted, CancellationToken cancellationToken = default)
    {
        var query = new AndQueryList();

        query.AddQueryEntry(nameof(PatientCompactDto.CardId), cardId, QueryOperator.Eq);

        // Without this filter a deleted record and a live one with the same card id would both
        // match, and the lookup would then return null.
        if (allowDeleted == false)
            query.AddQueryEntry(nameof(PatientCompactDto.IsDeleted), false, QueryOperator.Eq);

        // The range 0 to int.MaxValue asks for every match in one page, so the length check below
        // sees all records carrying this card id.
        var result = (await _patientCompactDataService.GetPatientsAsync(0, int.MaxValue, query, CancellationToken.None).ConfigureAwait(false)).ToArray();

        // Zero matches and more than one match both give null, so a card id shared by several
        // records never resolves to any of them.
        if (result.Length != 1)
            return null;

        return _patientModelFactory.GetModel(result.Single());
    }

    /// <summary>
    /// Gets the PatientGuids of the local patients, filtered by their deleted state.
    /// </summary>
    /// <param name="deletedFlag">Set to true for only deleted records. Set to false to exclude any deleted records. Set to null for all records.</param>
    /// <param name="cancellationToken">A standard cancellation token.</param>
    /// <returns>An enumerable of PatientGuids.</returns>
    public async Task<IEnumerable<Guid>> GetPatientGuidsAsync(bool? deletedFlag, CancellationToken cancellationToken)
    {
        var queryList = new AndQueryList();

        // A null flag adds no entry, leaving the And list empty so that deleted and live patients
        // are both returned.
        if (deletedFlag != null)
            queryList.AddQueryEntry(nameof(PatientCompactDto.IsDeleted), deletedFlag, QueryOperator.Eq);

        // Materialised here so the returned sequence is fixed and does not query again when
        // enumerated.
        return (await _patientCompactDataService.GetPatientGuidsAsync(0, int.MaxValue, queryList, cancellationToken).ConfigureAwait(false)).ToArray();
    }
}
