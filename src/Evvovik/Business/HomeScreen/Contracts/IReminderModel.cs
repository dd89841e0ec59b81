/*
 * Describes one reminder to its users: its name, scheduled and last execution dates, interval, the
 * external program it runs, and how it is marked done.
 */
using System;

namespace Evvovik.Business.HomeScreen.Contracts
{
    public interface IReminderModel
    {
        bool IsSidexisRestartRequired { get; }

        string Name { get; }
        DateTime? LastExecutionDate { get; set; }

        DateTime Date { get; set; }

        int Interval { get; }

        string ExecutingProgram { get; }

        bool AutomaticallySetToDone { get; }

        void SetToDone();

        void ExecuteExternalProgram(Action action = null);

    }
}
