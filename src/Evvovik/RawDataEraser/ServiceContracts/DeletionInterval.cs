/*
 * How often scheduled erasing repeats; Never is the zero default.
 */
namespace Evvovik.RawDataEraser.ServiceContracts
{
    public enum DeletionInterval
    {
        Never,
        Daily,
        Weekly,
        Monthly
    }
}
