/*
 * Copies a doctor's key and Guid once at construction; a null doctor fails there.
 */
using System;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public sealed class DoctorFilterConstraint
    {
        public int Key { get; }

        public Guid Guid { get; }

        public DoctorFilterConstraint(IUserModel doctor)
        {
            Key = doctor.Key;
            Guid = doctor.Guid;
        }
    }
}
