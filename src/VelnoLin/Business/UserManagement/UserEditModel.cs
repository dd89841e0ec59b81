/*
 * Holds a user's editable fields, each inside its own change-tracking container, and builds a
 * display name from degree, first and last name. IsModelChanged reads the public properties by
 * reflection and reports true if any property whose type is assignable to IChangeTrackerContainer
 * has IsChanged set. Key and Guid are plain properties, so they never count as changes.
 */
using System;
using System.Linq;
using System.Text;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.UserManagement
{
    /// <summary>
    /// Complete UserEditModel
    /// </summary>
    public class UserEditModel : IUserEditModel
    {
        /// <inheritdoc />
        public int? Key { get; set; }

        /// <inheritdoc />
        public Guid Guid { get; set; }

        /// <inheritdoc />
        public string GetFullName()
        {
            // Joins degree, first and last name with single spaces, then trims the ends; for
            // example "Dr", "Ann", "Lee" gives "Dr Ann Lee".
            var sb = new StringBuilder();
            sb.Append(this.Degree.Get() + " ");
            sb.Append(this.FirstName.Get());
            sb.Append(" ");
            sb.Append(this.LastName.Get());
            return sb.ToString().Trim();
        }

        /// <inheritdoc />
        public ChangeTrackerContainer<string> FirstName { get; } = new ChangeTrackerContainer<string>();

        /// <inheritdoc />
        public ChangeTrackerContainer<string> LastName { get; } = new ChangeTrackerContainer<string>();

        /// <inheritdoc />
        public ChangeTrackerContainer<string> Degree { get; } = new ChangeTrackerContainer<string>();

        /// <inheritdoc />
        public ChangeTrackerContainer<RoleNames[]> Roles { get; } = new ChangeTrackerContainer<RoleNames[]>();

        /// <inheritdoc />
        public ChangeTrackerContainer<bool> IsVisible { get; } = new ChangeTrackerContainer<bool>();

        /// <inheritdoc />
        public ChangeTrackerContainer<bool> IsActive { get; } = new ChangeTrackerContainer<bool>();

        /// <summary>
        /// These explicit interface members return the same container instances as the public
        /// properties. Callers using IUserEditModel therefore share the tracked state that
        /// IsModelChanged inspects.
        /// </summary>
        IChangeTrackerContainer<string> IUserEditModel.FirstName => FirstName;

        IChangeTrackerContainer<string> IUserEditModel.LastName => LastName;

        IChangeTrackerContainer<string> IUserEditModel.Degree => Degree;

        IChangeTrackerContainer<RoleNames[]> IUserEditModel.Roles => Roles;

        IChangeTrackerContainer<bool> IUserEditModel.IsVisible => IsVisible;

        IChangeTrackerContainer<bool> IUserEditModel.IsActive => IsActive;

        /// <inheritdoc />
        public bool IsModelChanged => this.GetType().GetProperties()
            .Where(prop => typeof(IChangeTrackerContainer).IsAssignableFrom(prop.PropertyType)
                           && ((IChangeTrackerContainer) prop.GetValue(this)).IsChanged).Any();
    }
}
