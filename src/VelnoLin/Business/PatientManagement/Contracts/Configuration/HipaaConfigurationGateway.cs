/*
 * Copies HIPAA patient-display flags into a HipaaConfiguration record and saves it through the
 * categorized configuration store, and reads that record back. Saving and both loaders use the
 * same global store calls, so a value written here is the one the getters request.
 */
#pragma warning disable 1591, CS8618
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;


namespace VelnoLin.Business.PatientManagement.Contracts.Configuration;

public sealed class HipaaConfigurationGateway : IHipaaConfigurationGateway, IHipaaConfigurationWriter
{
    private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

    /// <summary>
    /// Only the configuration store is kept; the save and load methods rely on it.
    /// </summary>
    public HipaaConfigurationGateway(IFenterixCategorizedConfiguration categorizedConfiguration, VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator eventAggregator, VelnoLin.Services.Notifications.Contract.INotificationSendingManager sendingManager)
    {
        _categorizedConfiguration = categorizedConfiguration;
    }

    public void SaveHipaaConfiguration(HipaaConfigData hipaaConfigData)
    {
        // A new record is built on each save from all eight flags of the input, and the input's
        // ShowBirthdate feeds ShowBirthDate.
        var hipaaConfig = new VelnoLin.Business.Model.Contracts.Configuration.PatientManagement.HipaaConfiguration
        {
            ShowCardId = hipaaConfigData.ShowCardId,
            ShowLastName = hipaaConfigData.ShowLastName,
            ShowFirstName = hipaaConfigData.ShowFirstName,
            ShowBirthDate = hipaaConfigData.ShowBirthdate,
            ShowPatientImage = hipaaConfigData.ShowPatientImage,
            UseOnPatientTables = hipaaConfigData.UseOnPatientTables,
            UseOnPatientDetails = hipaaConfigData.UseOnPatientDetails,
            UseOnPatientDisplay = hipaaConfigData.UseOnPatientDisplay
        };

        // This global store call is the write side of the LoadGlobalConfigurationFor calls below.
        _categorizedConfiguration.StoreGlobalConfigurationFor(hipaaConfig);
    }

    public VelnoLin.Business.Model.Contracts.Configuration.PatientManagement.HipaaConfiguration GetHipaaConfiguration()
    {
        return _categorizedConfiguration.LoadGlobalConfigurationFor<VelnoLin.Business.Model.Contracts.Configuration.PatientManagement.HipaaConfiguration>();
    }

    /// <summary>
    /// The token is handed straight to the store; the default token requests no cancellation.
    /// </summary>
    public System.Threading.Tasks.Task<VelnoLin.Business.Model.Contracts.Configuration.PatientManagement.HipaaConfiguration> GetHipaaConfigurationAsync(System.Threading.CancellationToken cancellationToken = default)
    {
        return _categorizedConfiguration.LoadGlobalConfigurationForAsync<VelnoLin.Business.Model.Contracts.Configuration.PatientManagement.HipaaConfiguration>(cancellationToken);
    }
}
