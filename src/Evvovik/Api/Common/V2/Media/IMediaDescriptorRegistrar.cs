namespace Evvovik.Api.Common.V2.Media
{
  public interface IMediaDescriptorRegistrar
  {
    /// <summary>
    /// The name says register or update, so a configuration may replace an existing descriptor.
    /// Returns the summary of the resulting descriptor.
    /// </summary>
    IMediaDescriptorSummary RegisterOrUpdateMediaDescriptor(MediaDescriptorConfiguration mediaDescriptorConfiguration);
  }
}
