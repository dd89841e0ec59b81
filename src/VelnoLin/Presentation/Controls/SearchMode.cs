/*
 * Enumerates two search modes, Instant and Delayed.
 */
namespace VelnoLin.Presentation.Controls
{
    public enum SearchMode
    {
        Instant,
        Delayed,
    }
}
