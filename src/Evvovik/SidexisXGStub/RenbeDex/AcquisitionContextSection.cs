/*
 * Reads the optional verb attribute of the AcquisitionContext section once, when the type is first
 * used; section is null if the section is missing.
 */
using System.Configuration;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public class AcquisitionContextSection : ConfigurationSection
    {
        [ConfigurationProperty("verb", IsRequired = false)]
        public string AcquisitionContext => (string) base["verb"];

        public static readonly AcquisitionContextSection section = (AcquisitionContextSection) ConfigurationManager.GetSection("AcquisitionContext");
    }
}
