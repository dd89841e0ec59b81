/*
 * Patient sex codes; zero is Unknown, so default(Sex) is Unknown.
 */
namespace Evvovik.Api.AppServices.V1.Patients
{

    public enum Sex
    {
        Unknown = 0,
        Male = 1,
        Female = 2
    }
}
