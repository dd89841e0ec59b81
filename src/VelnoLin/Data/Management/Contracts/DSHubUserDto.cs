/*
 * A serializable user record of name parts and a Guid, assigned through properties.
 */
using System;

namespace VelnoLin.Data.Management.Contracts
{
    [Serializable]
    public class DSHubUserDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Guid Guid { get; set; }

        public DSHubUserDto()
        {
        }
    }
}
