/*
 * Reads the optional requiredFreeDiskSpace attribute of the mediaShareStep configuration section
 * and returns null when the value cannot be read as a double. The section is looked up once, into
 * a static field, when the type is first used.
 */
namespace VelnoLin.Business.Provisioning.Configuration
{
    using System;
    using System.Configuration;

    public class MediaShareStepSection : ConfigurationSection
    {
        public static readonly MediaShareStepSection Settings = (MediaShareStepSection)ConfigurationManager.GetSection("mediaShareStep");

        [ConfigurationProperty("requiredFreeDiskSpace", IsRequired = false)]
        public double? RequiredFreeDiskSpace
        {
            get
            {
                try
                {
                    // Any exception from reading or unboxing the stored value is swallowed, so
                    // callers get null and apply their own fallback.
                    return (double)this["requiredFreeDiskSpace"];
                }
                catch (Exception)
                {
                    // do nothing
                }

                return null;
            }
        }

        public override string ToString()
        {
            return $@"ReqiredFreeDiskSpace '{Convert.ToString(this.RequiredFreeDiskSpace)}'.";
        }
    }
}
