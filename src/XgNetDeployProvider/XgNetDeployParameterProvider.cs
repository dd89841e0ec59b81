/*
 * Builds the argument strings passed to the deploy executable from parameter switches.
 */
namespace XgNetDeployProvider
{
    public static class XgNetDeployParameterProvider
    {
        public static string GetSilentImmediateAutoUpdateParamForTarget(string updatePacketName)
        {
            // For a packet named Foo the result is "-s -now -auto -app Foo". The -app switch and
            // the name always come last.
            var xgNetDeployImmediateAutoUpdateParameters = new[]
            {
                XgNetDeployParameter.Silent,
                XgNetDeployParameter.Now,
                XgNetDeployParameter.Auto,
            };
            var targetParameter = XgNetDeployParameter.App.ToParameterString() + " " + updatePacketName;
            return xgNetDeployImmediateAutoUpdateParameters.ToParameterString() + " " + targetParameter;
        }

        /// <summary>
        /// Returns just "-s", which starts a silent check without naming a target.
        /// </summary>
        public static string GetSilentUpdateCheckParam()
        {
            var xgNetDeployParameter = new[]
            {
                XgNetDeployParameter.Silent
            }.ToParameterString();

            return xgNetDeployParameter;
        }
    }
}
