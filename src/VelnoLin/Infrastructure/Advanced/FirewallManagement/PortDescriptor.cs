/*
 * Holds a sorted set of port numbers, with no duplicates, that converts to and from a
 * comma-separated string. An empty set stands for every port and is written as "*". Either
 * constructor fills the set, AddPort grows it, and ToString and Equals read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    public class PortDescriptor
    {
        /// <summary>
        /// Empty means all ports; sorting makes ToString list ports in ascending order.
        /// </summary>
        private SortedSet<int> _ports;

        public const string AllPorts = "*";

        public PortDescriptor(params int[] ports)
        {
            _ports = new SortedSet<int>(ports);
        }

        public PortDescriptor(string ports)
        {
            Assertion.NotNullOrWhiteSpace(ports, () => ports);

            if (ports == AllPorts)
            {
                _ports = new SortedSet<int>();
                return;
            }

            // Each comma-separated piece goes through int.Parse, so "443,80,80" becomes {80, 443};
            // a non-numeric piece makes int.Parse throw.
            var array = Array.ConvertAll<string, int>(ports.Split(new char[] { ',' }), int.Parse);
            _ports = new SortedSet<int>(array);
        }

        public void AddPort(int port)
        {
            // A port already present is skipped. Adding to an all-ports descriptor narrows it, so
            // "*" followed by AddPort(80) prints "80".
            if (_ports.Contains(port))
            {
                return;
            }
            _ports.Add(port);
        }

        public override string ToString()
        {
            string result = AllPorts;
            if (_ports.Any())
            {
                result = String.Join(",", _ports);
            }
            return result;
        }

        public bool Equals(PortDescriptor portDescriptor)
        {
            if ((portDescriptor == null) || (portDescriptor._ports.Count != _ports.Count))
            {
                return false;
            }
            // The counts already match and both are sets, so containing every element means the
            // sets are equal.
            return _ports.All(cond => portDescriptor._ports.Contains(cond));
        }
    }
}
