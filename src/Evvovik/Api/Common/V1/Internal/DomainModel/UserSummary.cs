using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Api.Common.V1.DomainModel;

namespace Evvovik.Api.Common.V1.Internal.DomainModel
{
    internal class UserSummary : IUserSummary
    {
        internal UserSummary(IUserModel that)
        {
            Guid = that.Guid;
            Degree = that.Degree;
            FirstName = that.FirstName;
            LastName = that.LastName;
            FullName = that.FullName;
            // Roles are converted by enum member name, not by numeric value. Each core role needs
            // a UserRole member with exactly the same name, since Enum.Parse is case-sensitive
            // here and throws otherwise.
            Roles = that.Roles.Select(it => Enum.Parse(typeof(UserRole), Enum.GetName(it.GetType(), it)))
                .Cast<UserRole>().ToList();
        }

        public Guid Guid { get; private set; }

        public string Degree { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string FullName { get; private set; }

        public IReadOnlyCollection<UserRole> Roles { get; private set; }
    }
}
