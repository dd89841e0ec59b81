/*
 * Holds the update mode and start trigger read from the INI file.
 */
namespace XgNetDeployProvider
{
    public class XgNetDeployConfig
    {
        public XgNetDeployStartMode StartMode { get; set; }
        public XgNetDeployStartTrigger StartTrigger { get; set; }
    }
}
