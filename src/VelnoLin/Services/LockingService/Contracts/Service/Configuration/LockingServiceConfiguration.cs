/*
 * Loads the leaseTimeout setting from the LockingServiceConfiguration section once and caches it
 * as a TimeSpan for the process. Section builds a new instance that holds only the parsed
 * LeaseTimeout. When the section is absent, the timeout falls back to ten seconds.
 */
using System;
using System.Configuration;

namespace VelnoLin.Services.LockingService.Contracts.Service.Configuration
{
    public class LockingServiceConfiguration : ConfigurationSection
    {
        private static readonly object _lock = new object();
        private static LockingServiceConfiguration _section;

        public static LockingServiceConfiguration Section
        {
            get
            {
                // The lock makes concurrent first calls load the section once, and every later
                // call gets the cached instance.
                lock (_lock)
                {
                    if (_section != null)
                        return _section;

                    // The "as" cast yields null when the section is missing or has another type,
                    // which leads to the ten-second fallback.
                    var section = ConfigurationManager.GetSection("LockingServiceConfiguration") as LockingServiceConfiguration;

                    // TimeSpan.Parse throws on a malformed string such as "ten". Because _section
                    // then stays null, the next call tries again.
                    _section = new LockingServiceConfiguration
                    {
                        LeaseTimeout = section != null ? TimeSpan.Parse(section.LeaseTimeoutInternal) : TimeSpan.FromSeconds(10)
                    };

                    return _section;
                }
            }
        }

        /// <summary>
        /// "0:0:10" parses as zero hours, zero minutes and ten seconds, the same as the fallback in
        /// Section.
        /// </summary>
        [ConfigurationProperty("leaseTimeout", DefaultValue = "0:0:10", IsRequired = false)]
        public string LeaseTimeoutInternal
        {
            get { return (string)this["leaseTimeout"]; }
            set { this["leaseTimeout"] = value; }
        }

        /// <summary>
        /// Only the instance built by Section sets this. On the raw section from
        /// ConfigurationManager it stays TimeSpan.Zero.
        /// </summary>
        public TimeSpan LeaseTimeout { get; private set; }
    }
}
