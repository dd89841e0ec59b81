/*
 * Names three time steps: every hour, every minute and every second.
 */
namespace VelnoLin.Tools
{
    public enum TimeBoundary
    {
        EveryHour,
        EveryMinute,
        EverySecond,
    }
}
