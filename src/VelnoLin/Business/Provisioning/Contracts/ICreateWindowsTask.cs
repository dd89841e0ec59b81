/*
 * Scheduled task definition: program and arguments, run-as account and password, time of day, day
 * interval and author.
 */
using System;

namespace VelnoLin.Business.Provisioning.Contracts
{
  public interface ICreateWindowsTask
  {
    string Name { get; }
    string ExecutingProgram { get; }
    string CommandLineArguments { get; }
    string Account { get; }
    string Password { get; }
    DateTime TimeOfDay { get; }
    short DaysInterval { get; }
    string TaskAuthor { get; }
  }
}
