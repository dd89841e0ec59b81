/*
 * Decides whether a host name or IP address string refers to this machine. IsOnLocalHost first
 * tries the cheap string checks of IsOnLocalHostFast, then falls back to DNS. It resolves both the
 * input and the local host name, and accepts the input if any resolved address is loopback or is
 * one of the local addresses. Blank input or any DNS failure gives false.
 */
using System;
using System.Linq;
using System.Net;

namespace VelnoLin.Infrastructure.Core
{
    public abstract class NetworkHostHandler
    {
        public static bool IsOnLocalHost(string nameOrIpAddress)
        {
            bool result = false;

            if (string.IsNullOrWhiteSpace(nameOrIpAddress))
            {
                return false;
            }
            else if (IsOnLocalHostFast(nameOrIpAddress))
            {
                return true;
            }

            try
            {
                // Either lookup can throw for an unknown name or a network error; the catch below
                // turns that into false instead of passing the exception on.
                var hostAddresses = Dns.GetHostAddresses(nameOrIpAddress);
                var localAddresses = Dns.GetHostAddresses(Dns.GetHostName());

                IPAddress ipAddress;
                for (int ctr = 0; ctr < hostAddresses.Length; ctr++)
                {
                    ipAddress = hostAddresses[ctr];
                    if (IPAddress.IsLoopback(ipAddress))
                    {
                        result = true;
                        break;
                    }

                    // This is LINQ Contains, which compares IPAddress values by equality, so the
                    // same address resolved twice still matches.
                    if (localAddresses.Contains(ipAddress))
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch
            {
                return false;
            }

            return result;
        }

        public static bool IsOnLocalHostFast(string nameOrIpAddress)
        {
            if (string.IsNullOrWhiteSpace(nameOrIpAddress))
            {
                return false;
            }

            return IsOnLocalHostFastInternal(nameOrIpAddress);
        }

        private static bool IsOnLocalHostFastInternal(string nameOrIpAddress)
        {
            bool result;

            try
            {
                // These comparisons ignore case, so MYPC, mypc. and MyPc.local all match a machine
                // named MyPc.
                if (string.Equals(nameOrIpAddress, "localhost", StringComparison.CurrentCultureIgnoreCase))
                {
                    result = true;
                }
                else if (string.Equals(nameOrIpAddress, Environment.MachineName, StringComparison.CurrentCultureIgnoreCase))
                {
                    result = true;
                }
                else if (string.Equals(nameOrIpAddress, $"{Environment.MachineName}.", StringComparison.CurrentCultureIgnoreCase))
                {
                    result = true;
                }
                else if (string.Equals(nameOrIpAddress, $"{Environment.MachineName}.local", StringComparison.CurrentCultureIgnoreCase))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }

            if (!result)
            {
                if (nameOrIpAddress == "127.0.0.1")
                {
                    result = true;
                }
                else if (nameOrIpAddress == "::1")
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
