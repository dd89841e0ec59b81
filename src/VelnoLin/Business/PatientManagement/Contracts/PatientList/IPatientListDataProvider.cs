/*
 * Patient list source with settable filter and sort, raising change events for filter, sort,
 * single patients and the whole view, and disposable when done.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Query;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public interface IPatientListDataProvider : IDataProvider<IPatientModel>, IDisposable
    {
        FilterInfo FilterInfo { get; set; }

        SortInfo SortInfo { get; set; }

        event EventHandler<FilterInfoChangedEventArgs> FilterChanged;

        event EventHandler<SortInfoChangedEventArgs> SortChanged;

        event EventHandler<PatientListPatientChangedEventArgs> PatientChanged;

        event EventHandler<PatientListViewChangedEventArgs> ViewChanged;

        /// <summary>
        /// Turns free text into a FilterInfo; it takes a user model, while FilterInfo itself holds
        /// a DoctorFilterConstraint.
        /// </summary>
        FilterInfo ParseSearchText(string searchText, IUserModel attendingDoctor, bool? deleteFlag);

        Task<PatientSliderData[]> GetSliderDataAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// The default count of int.MaxValue sets no practical limit.
        /// </summary>
        Task<IEnumerable<IPatientModel>> FindItemsByQueryInViewAsync(QueryList query, int count = int.MaxValue, CancellationToken cancellationToken = default);

        bool IsPartOfView(IPatientModel patient);

        void ClearCache();
    }
}
