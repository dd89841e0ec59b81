/*
 * Decides whether a scheduled erase run is due now, using local time. The day must match the
 * Daily, Weekly or Monthly interval. The time must lie within the 59 seconds after the configured
 * hour and minute, so a check made once per minute is due at most once in that minute.
 */
using System;
using Evvovik.RawDataEraser.ServiceContracts;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
  public static class Utils
  {
    internal static bool ShouldActivateNow(ActivationSettingsDatagram activation)
    {
      // The day test comes first; the time test is evaluated only on matching days.
      if (!DayMatches(activation)) return false;
      return TimeMatches(activation);
    }

    private static bool DayMatches(ActivationSettingsDatagram activation)
    {
      switch (activation.DeletionInterval)
      {
        case DeletionInterval.Daily:
          return true;
        case DeletionInterval.Weekly:
          return DayOfWeekMatches(activation.DayOfInterval);
        case DeletionInterval.Monthly:
          return DayOfMonthMatches(activation.DayOfInterval);
        default:
          // Any other interval value never activates.
          return false;
      }
    }

    private static bool DayOfWeekMatches(short targetDay)
    {
      // DayOfInterval counts weekdays from 1 for Monday to 7 for Sunday.
      return GetNumericDayOfWeek() == targetDay;
    }

    private static bool DayOfMonthMatches(short targetDay)
    {
      int today = DateTime.Now.Day;
      // Days past the end of a short month fall on its last day. For example, with target 31 in a
      // 28-day February, 28 is less than 31 and it is the last day, so the match is true.
      return today == targetDay || (today < targetDay && TodayIsLastDayInMonth());
    }

    private static bool TodayIsLastDayInMonth()
    {
      var todayAsDateTime = DateTime.Now;
      return DateTime.DaysInMonth(todayAsDateTime.Year, todayAsDateTime.Month) == todayAsDateTime.Day;
    }

    private static int GetNumericDayOfWeek()
    {
      var netWeekdayEnum = DateTime.Now.DayOfWeek;
      // .NET numbers Sunday as 0, so it is moved to 7 to give a Monday-first numbering.
      if (netWeekdayEnum == DayOfWeek.Sunday)
        return 7;
      return (int)netWeekdayEnum;
    }

    public static bool TimeMatches(ActivationSettingsDatagram activation)
    {
      var targetTimeOfDay = BuildTimeOfDay(activation.TimeOfDayHour, activation.TimeOfDayMinute);

      return TimeOfDayMatchesRoughly(DateTime.Now.TimeOfDay, targetTimeOfDay, new TimeSpan(0, 0, 59));
    }

    public static bool TimeOfDayMatchesRoughly(TimeSpan currentTimeOfDay, TimeSpan targetTimeOfDay, TimeSpan maximumDelay)
    {
      // A negative difference means the target time has not been reached yet. For example, with a
      // target of 02:30, any time from 02:30:00 up to before 02:30:59 matches, and 02:29:59 does
      // not.
      var timeDifference = currentTimeOfDay.Subtract(targetTimeOfDay);
      return timeDifference >= TimeSpan.Zero && timeDifference < maximumDelay;
    }

    public static TimeSpan BuildTimeOfDay(short timeOfDayHour, short timeOfDayMinute)
    {
      // The seconds are always zero, so the target is the start of the given minute.
      return new TimeSpan(timeOfDayHour, timeOfDayMinute, 0);
    }

  }
}
