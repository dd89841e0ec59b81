/*
 * Holds a user's first name, last name and degree, with a readable formatting of them.
 */
namespace VelnoLin.Business.UserManagement.Contracts
{
    public struct UserImportInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Degree { get; set; }

        /// <summary>
        /// Builds "Degree LastName, FirstName", leaving out a blank first name or degree; for
        /// example LastName "Lee", FirstName "Ana", Degree "Dr" gives "Dr Lee, Ana".
        /// </summary>
        public override string ToString()
        {
            var name = LastName;
            if (!string.IsNullOrWhiteSpace(FirstName))
                name += ", " + FirstName;
            if (!string.IsNullOrWhiteSpace(Degree))
                name = Degree + " " + name;
            return name;
        }
    }
}
