/*
 * Serializable message announcing changed reminders, carrying the sending client's Guid.
 */
using System;

namespace Evvovik.Business.HomeScreen
{
  [Serializable]
  public class ReminderUpdatedNotification
  {
    public ReminderUpdatedNotification(Guid clientGuid)
    {
      ClientGuid = clientGuid;
    }

    public Guid ClientGuid { get; private set; }
  }
}
