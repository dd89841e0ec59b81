/*
 * Lists the two page orientations for printers of this print service.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Printing
{
    public enum SidicomPrinterPageOrientation
    {
        Landscape, Portrait
    }
}
