/*
 * Signals failures while loading the target-version file, carrying only a message.
 */
using System;

namespace VelnoLin.Tools.Configuration.TargetVersionConfig
{
    public class TargetVersionProviderException : Exception
    {
        public TargetVersionProviderException(string msg) : base(msg)
        {
        }
    }
}
