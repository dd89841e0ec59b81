/*
 * Why the list view changed, from single items to bulk, filter, sort or invalidation.
 */
namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public enum PatientListViewChangedReason
    {
        ItemAdded,
        ItemRemoved,
        ItemModified,
        BulkChanges,
        FilterChanged,
        SortChanged,
        Invalidated
    }
}
