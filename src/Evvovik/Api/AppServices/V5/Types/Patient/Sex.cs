/*
 * Three values; Unknown is 0, so an unset value reads as Unknown.
 */
namespace Evvovik.Api.AppServices.V5.Types.Patient
{
    public enum Sex
    {
        Unknown,
        Male,
        Female
    }
}
