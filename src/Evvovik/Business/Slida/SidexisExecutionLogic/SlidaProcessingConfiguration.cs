using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon;

namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    /// <summary>
    /// The SLIDA input settings of this station (the configuration migration and the options manager store them), as
    /// the token processors read them.
    /// </summary>
    public class SlidaProcessingConfiguration : ISlidaProcessingConfiguration
    {
        private readonly SlidaConfiguration _configuration;

        public SlidaProcessingConfiguration(SlidaConfiguration configuration)
        {
            _configuration = configuration;
        }

        public string GetMailboxFileName() => _configuration.MailboxFile;

        public bool GetIsSingleOrderAccept() => _configuration.SingleOrderAccept;

        public bool GetIsAcceptOrdersAfterPatientLogin() => _configuration.AcceptOrdersAfterPatientLogin;

        public bool GetOrdersCanBeAcceptedHere() => _configuration.OrdersCanBeAcceptedHere;
    }
}
