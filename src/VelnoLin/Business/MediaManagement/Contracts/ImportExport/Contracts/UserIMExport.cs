/*
 * Flat record of a user by GUID, first and last name, and degree.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class UserImExport
    {
        public Guid Guid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Degree { get; set; }
    }
}
