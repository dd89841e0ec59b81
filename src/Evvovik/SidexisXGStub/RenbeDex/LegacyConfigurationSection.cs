/*
 * Reads the LegacyConfiguration section's attributes as typed values, each with a fallback
 * default. Every property goes through GetValueSafeOrDefault, which casts the raw attribute,
 * optionally corrects it, and returns the given default if anything throws. A bad or unreadable
 * attribute therefore never reaches callers as an exception. The integer waits also reject
 * negative values in the same way.
 */
using System;
using System.Configuration;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    internal class LegacyConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Each property repeats its attribute's DefaultValue as the fallback argument. The
        /// attribute default applies when the setting is absent, and the fallback applies only when
        /// reading throws, so changing one without the other makes the two cases disagree.
        /// </summary>
        [ConfigurationProperty("xglegacypath", IsRequired = false, DefaultValue = "")]
        public string LegacyPdataPath => GetValueSafeOrDefault("xglegacypath", string.Empty);


        [ConfigurationProperty("ddversion", IsRequired = false, DefaultValue = "2.0")]
        public string DirectDentalVersion => GetValueSafeOrDefault("ddversion", "2.0");


        [ConfigurationProperty("appversion", IsRequired = false, DefaultValue = "")]
        public string ApplicationVersion => GetValueSafeOrDefault("appversion", string.Empty);


        [ConfigurationProperty("appname", IsRequired = false, DefaultValue = "SIDEXIS 4")]
        public string ApplicationName => GetValueSafeOrDefault("appname", "SIDEXIS 4");


        [ConfigurationProperty("changehwstringforpredatacompleteevent", IsRequired = false, DefaultValue = true)]
        public bool ChangeHWStringForPreDataCompleteEvent => GetValueSafeOrDefault("changehwstringforpredatacompleteevent", true);


        [ConfigurationProperty("applylrmarkersafteracquisition", IsRequired = false, DefaultValue = true)]
        public bool ApplyLRMarkersAfterAcquisition => GetValueSafeOrDefault("applylrmarkersafteracquisition", true);


        [ConfigurationProperty("applylrmarkersbeforeexport", IsRequired = false, DefaultValue = true)]
        public bool ApplyLRMarkersBeforeExport => GetValueSafeOrDefault("applylrmarkersbeforeexport", true);


        [ConfigurationProperty("applylrmarkerstointraoralandvideoimages", IsRequired = false, DefaultValue = false)]
        public bool ApplyLRMarkersToIntraoralAndVideoImages => GetValueSafeOrDefault("applylrmarkerstointraoralandvideoimages", false);


        [ConfigurationProperty("applylrmarkerstootherimages", IsRequired = false, DefaultValue = true)]
        public bool ApplyLRMarkersToOtherImages => GetValueSafeOrDefault("applylrmarkerstootherimages", true);

        /// <summary>
        /// A negative setting is replaced by 5, so -2 becomes 5; zero is kept as zero.
        /// </summary>
        [ConfigurationProperty("waitsecondsforneededcommunication", IsRequired = false, DefaultValue = 5)]
        public int WaitSecondsForNeededCommunication => GetValueSafeOrDefault("waitsecondsforneededcommunication", 5,
            value =>
            {
                var defaultValue = 5;
                return value < 0 ? defaultValue : value;
            });

        [ConfigurationProperty("waitsecondsforoptionalcommunication", IsRequired = false, DefaultValue = 1)]
        public int WaitSecondsForOptionalCommunication => GetValueSafeOrDefault("waitsecondsforoptionalcommunication", 1,
            value =>
            {
                var defaultValue = 1;
                return value < 0 ? defaultValue : value;
            });

        /// <summary>
        /// This wait is in milliseconds, unlike the two second-based waits above; a negative value
        /// falls back to 6000.
        /// </summary>
        [ConfigurationProperty("waitmillisecondsforlegacywindowcreation", IsRequired = false, DefaultValue = 6000)]
        public int LegacyWindowDelay => GetValueSafeOrDefault("waitmillisecondsforlegacywindowcreation", 6000,
            value =>
            {
                var defaultValue = 6000;
                return value < 0 ? defaultValue : value;
            });

        /// <summary>
        /// The correction runs only after a successful cast, and its exceptions are caught as well,
        /// so a throwing correction also yields defaultValue.
        /// </summary>
        private T GetValueSafeOrDefault<T>(string propertyName, T defaultValue, Func<T, T> correctionFunc = null)
        {
            try
            {
                // A stored value of a type other than T makes this cast throw
                // InvalidCastException, which the catch turns into defaultValue.
                var value = (T)this[propertyName];

                if (correctionFunc != null)
                {
                    value = correctionFunc(value);
                }

                return value;
            }
            catch (Exception)
            {
                // property may not be present in app.config
            }

            return defaultValue;
        }
    }
}
