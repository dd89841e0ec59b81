/*
 * Contract that takes one media registration as a descriptor configuration paired with a base
 * configuration.
 */
namespace Evvovik.Api.Planning.V3.Configuration {
  public interface IMediaRegistrar {
    void RegisterMedia(MediaDescriptorConfiguration mediaDescriptorConfiguration, MediaBaseConfiguration mediaBaseConfiguration);
  }
}
