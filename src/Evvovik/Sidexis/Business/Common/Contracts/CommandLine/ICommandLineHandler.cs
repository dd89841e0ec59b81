/*
 * Registers, per command name, an action that takes a list of strings.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.CommandLine
{
    public interface ICommandLineHandler
    {
        void RegisterCommand(string command, Action<List<string>> action);
    }
}
