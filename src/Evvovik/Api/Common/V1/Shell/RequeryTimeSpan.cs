/*
 * A fixed set of requery intervals, Never first, then rising from OneSecond to OneMinute.
 */
namespace Evvovik.Api.Common.V1.Shell
{
    public enum RequeryTimeSpan
    {
        Never,
        OneSecond,
        TwoSeconds,
        FiveSeconds,
        TenSeconds,
        ThirtySeconds,
        OneMinute
    }
}
