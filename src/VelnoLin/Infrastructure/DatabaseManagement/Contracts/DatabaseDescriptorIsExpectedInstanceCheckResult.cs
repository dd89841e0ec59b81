/*
 * Settable holder with the same five fields as the tuple that CheckForIsExpectedInstance returns;
 * ExpectedPort is nullable.
 */
using System;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public class DatabaseDescriptorIsExpectedInstanceCheckResult
    {
        public string ExpectedInstanceName { get;set; }

        public Nullable<int> ExpectedPort { get;set; }

        public string ExpectedServerName { get;set; }

        public string FoundInstanceName { get;set; }

        public bool IsExpectedInstance { get;set; }
    }
}
