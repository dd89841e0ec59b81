/*
 * Gives reports a patient's read-only names and an optional birth date.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportPatientInfo
    {
        string FirstName { get; }
        string LastName { get; }
        DateTime? BirthDate { get; }
    }
}
