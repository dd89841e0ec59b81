/*
 * Declares a patient search service that returns one page of matches and a total match count for
 * the same fields and doctor filter, plus two separate ways to normalize search text.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public interface IPatientSearch
    {
        bool IsDetailedSearch { get; set; }
        string TokenSearchText { get; set; }
        string SearchText { get; set; }

        IList<IPatientModel> SearchMatchingPatients(string searchText, int pageIndex, int pageSize, IList<string> searchFields, int doctorId, string sortMemberPath, ListSortDirection? sortDirection);
        /// <summary>
        /// Takes no sort or paging arguments, unlike SearchMatchingPatients.
        /// </summary>
        int GetAllPatientsCountForSearchQuery(IList<string> searchFields, string searchPattern, int doctorId);

        string NormalizeSearchStringForDatabase(string searchText, bool trim = true);
        string NormalizeSearchStringForTransientListSearch(string searchText);
    }
}
