/*
 * Declares the contract for a patient list source that extends a generic data provider: callers
 * set doctor, search and sort state through properties, and the provider exposes its search
 * service, two string-keyed count dictionaries and a row-id lookup.
 */
using VelnoLin.Tools.Virtualization;
using System.Collections.Generic;
using System.ComponentModel;


namespace VelnoLin.Business.PatientManagement.Contracts
{
    public interface IPatientListDataProvider : IDataProvider<IPatientModel>
    {
        int AttendingDoctorId { get; set; }
        IList<string> SearchFields { get; set; }
        string SearchText { get; set; }

        string SortMemberPath { get; set; }
        /// <summary>
        /// Nullable, so a sort member path can be set with no sort direction.
        /// </summary>
        ListSortDirection? SortDirection { get; set; }
        string SortFieldHeaderName { get; set; }

        Dictionary<string, int> SliderDictionary { get; }
        Dictionary<string, int> LastImageYearCount { get; }

        IPatientSearch Search { get; }

        void UpdateData();
        Dictionary<string, string> GetPatientRowId(IDictionary<string, object> parameterList);
    }
}
