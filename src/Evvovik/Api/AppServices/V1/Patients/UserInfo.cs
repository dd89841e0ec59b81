using VelnoLin.Data.Dto;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// Information about a doctor user from the Doc-Ident
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// The given/first name of this doctor
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The last/family name of this doctor
        /// </summary>
        public string LastName { get; set; }
    }
}
