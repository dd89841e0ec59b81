/*
 * Declares an empty report type with no members.
 */
namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public class ReportVersion
    {
    }
}
