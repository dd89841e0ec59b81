/*
 * Versionable configuration wrapping a list of Reminder entries. The list starts empty, and
 * TypeIdentifier returns the class name through nameof.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder
{
    public class ReminderConfiguration : IVersionableConfiguration
    {
        public ReminderConfiguration()
        {
            ReminderCollection = new List<Reminder>();
        }

        public List<Reminder> ReminderCollection { get; set; }

        public string TypeIdentifier
        {
            get { return nameof(ReminderConfiguration); }
        }
    }
}
