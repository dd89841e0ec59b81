/*
 * Bootstrapper configuration whose only effect is to register FenterixProtobufTypeModel in the
 * container as the protobuf TypeModel, so anything resolving TypeModel gets that implementation;
 * its other hooks leave the container and region mappings unchanged.
 */
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Container.Contracts;
using ProtoBuf.Meta;

namespace WELVEZA.BootstrapperConfigurations;

internal class SerializationBootstrapperConfiguration : IFenterixBootstrapperConfiguration
{
    public void ConfigureContainer(IFenterixContainer container)
    {
        // Registering own protobuf TypeModel implementation
        container.Register<TypeModel, FenterixProtobufTypeModel>();
    }

    public void ConfigureRegionAdapterMappings(IFenterixContainer container, IFenterixRegionAdapterMappings mappings)
    {
    }

    public void InitializeComponents(IFenterixContainer container)
    {
    }

    public void InitializeModules(IFenterixContainer container)
    {
    }

    public Task InitializeModulesAsync(IFenterixContainer container, TaskScheduler taskScheduler)
    {
        // Returns an already completed task, so awaiting this configuration's async module step
        // finishes at once.
        return Task.CompletedTask;
    }
}
