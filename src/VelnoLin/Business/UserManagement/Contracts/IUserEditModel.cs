/*
 * Describes an editable user whose editable fields each sit in a change-tracking container,
 * alongside identity values and a flag reporting whether the model changed.
 */
using VelnoLin.Tools.Data;

namespace VelnoLin.Business.UserManagement.Contracts
{
    public interface IUserEditModel
    {
        bool IsModelChanged { get; }

        int? Key { get; }
        System.Guid Guid { get; }

        string GetFullName();

        IChangeTrackerContainer<string> FirstName { get; }
        IChangeTrackerContainer<string> LastName { get; }
        IChangeTrackerContainer<string> Degree { get; }
        /// <summary>
        /// Roles are held as one tracked array of RoleNames values, not one container per role.
        /// </summary>
        IChangeTrackerContainer<VelnoLin.Tools.Types.RoleNames[]> Roles { get; }
        IChangeTrackerContainer<bool> IsVisible { get; }
        IChangeTrackerContainer<bool> IsActive { get; }
    }
}
