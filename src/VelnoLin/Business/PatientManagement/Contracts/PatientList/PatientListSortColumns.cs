/*
 * Column name constants whose values equal their identifiers, so LastName is the string
 * "LastName".
 */
namespace VelnoLin.Business.PatientManagement.Contracts.PatientList
{
    public static class PatientListSortColumns
    {
        public const string LastName = "LastName";
        public const string FirstName = "FirstName";
        public const string LatestMediaDate = "LatestMediaDate";
        public const string CardId = "CardId";
        public const string BirthDate = "BirthDate";
    }
}
