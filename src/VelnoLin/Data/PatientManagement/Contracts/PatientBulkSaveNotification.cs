/*
 * A serializable holder for two read-only GUID lists, new and changed patients, set once in the
 * constructor. ToString renders both lists as comma-joined text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace VelnoLin.Data.PatientManagement.Contracts;

[SuppressMessage("ReSharper", "ArrangeNamespaceBody")]
[SuppressMessage("ReSharper", "NamespaceStatementBraces")]
[Serializable]
public class PatientBulkSaveNotification
{
    /// <summary>
    /// Neither list is checked for null, yet ToString needs both to be non-null because string.Join
    /// throws on a null sequence.
    /// </summary>
    public PatientBulkSaveNotification(IReadOnlyList<Guid> newPatientGuids
        , IReadOnlyList<Guid> changedPatientGuids)
    {
        NewPatientGuids = newPatientGuids;
        ChangedPatientGuids = changedPatientGuids;
    }

    public IReadOnlyList<Guid> NewPatientGuids { get; }
    public IReadOnlyList<Guid> ChangedPatientGuids { get; }

    public override string ToString()
    {
        var resultStringBuilder = new StringBuilder();

        resultStringBuilder.Append($"NewPatientGuids = '{string.Join(", ", NewPatientGuids)}'");
        // No separator precedes this segment, e.g. "NewPatientGuids = 'a, b'ChangedPatientGuids =
        // ''".
        resultStringBuilder.Append($"ChangedPatientGuids = '{string.Join(", ", ChangedPatientGuids)}'");

        return resultStringBuilder.ToString();
    }
};
