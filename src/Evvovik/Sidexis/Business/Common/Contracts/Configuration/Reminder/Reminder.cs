/*
 * Reminder settings record that also implements IDataErrorInfo for binding validation. Only the
 * Name column is checked, and it reports a localized message when Name is null or empty.
 */
using System;
using System.ComponentModel;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder
{
    public class Reminder : IDataErrorInfo
    {
        public bool IsSidexisRestartRequired { get; set; }

        public string Key { get; set; }

        public DateTime? LastExecutionDate { get; set; }

        public DateTime? ReminderDate { get; set; }

        public string Name { get; set; }

        public int IntervalInDays { get; set; }

        public string ExecutingProgram { get; set; }

        public bool AutomaticallySetToDone { get; set; }
        
        public bool IsReminderTurnedOn { get; set; }

        public string Error => string.Empty;

        /// <summary>
        /// Any other column name, or a non-empty Name, yields an empty string, which IDataErrorInfo
        /// treats as no error. Error is always empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if ("Name" == columnName && string.IsNullOrEmpty(Name))
                {
                    return Resources.NameCanNotBeEmpty;
                }

                return string.Empty;
            }
        }
    }
}
