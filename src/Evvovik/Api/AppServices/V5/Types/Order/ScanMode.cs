/*
 * Shares Standard 0 and Oem 1 with the device ScanMode and adds four more values.
 */
namespace Evvovik.Api.AppServices.V5.Types.Order
{
    public enum ScanMode
    {
        Standard,
        Oem,
        Service,
        Acceptance,
        Constancy,
        Template
    }
}
