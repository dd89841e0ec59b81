/*
 * Persists settings given as HipaaConfigData, not the HipaaConfiguration type the gateway reads.
 */
namespace VelnoLin.Business.PatientManagement.Contracts.Configuration
{
    public interface IHipaaConfigurationWriter
    {
        void SaveHipaaConfiguration(HipaaConfigData hipaaConfigData);
    }
}
