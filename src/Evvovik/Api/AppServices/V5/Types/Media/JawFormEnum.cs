/*
 * Three jaw forms; Regular is 0, so an unset value reads as Regular.
 */
namespace Evvovik.Api.AppServices.V5.Types.Media
{
    public enum JawFormEnum
    {
        Regular,
        Pointed,
        Angular
    }
}
