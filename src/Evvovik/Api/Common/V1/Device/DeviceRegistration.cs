using System;

namespace Evvovik.Api.Common.V1.Device
{
  /// <summary>
  /// Base type the suite stores for every device. The typed subclass below is the only way to
  /// construct one from outside.
  /// </summary>
  public abstract class DeviceRegistration
  {
    public string Name { get; protected set; }

    public string Location { get; protected set; }

    /// <summary>
    /// URL to a (small) preview image.
    /// </summary>
    public Uri PreviewImage { get; protected set; }

    /// <summary>
    /// Logical name of the media descriptor used for this device's acquisitions unless an order
    /// states otherwise.
    /// </summary>
    public string DefaultMediaDescriptorLogicalName { get; protected set; }

    /// <summary>
    /// Query for used space for a specific import acquisition.
    /// </summary>
    /// <remarks>
    /// Repsponsibility of evaluation lies with the API consumer.
    /// </remarks>
    public Func<IAcquisitionType, MemorySize> GetRequiredSpace { get; protected set; }

    /// <summary>
    /// Query for device avilability for a specific import acquisition.
    /// Return <see langword="true" /> if device is currently connected and ready.
    /// </summary>
    public Func<IAcquisitionType, bool> CheckAvailability { get; protected set; }

    /// <summary>
    /// Factory method creating data context to use by device.
    /// </summary>
    public Func<DomainModel.IOrderSummary, IAcquisitionContext> AcquisitionContextFactory { get; protected set; }
  }

  /// <summary>
  /// Typed registration that checks at compile time that the context factory returns the declared
  /// context type.
  /// </summary>
  public sealed class DeviceRegistration<TContext> : DeviceRegistration
    where TContext : IAcquisitionContext
  {
    /// <param name="name"><see langword="string" /> representing a localization key or literal.</param>
    public DeviceRegistration(
      string name,
      string location,
      string defaultMediaDescriptorLogicalName,
      Func<IAcquisitionType, MemorySize> getRequiredSpace,
      Func<IAcquisitionType, bool> checkAvailability,
      Func<DomainModel.IOrderSummary, TContext> acquisitionContextFactory,
      Uri previewImage = null)
    {
      // None of the arguments is checked here, so null names or callbacks are stored exactly as
      // given.
      this.Name = name;
      this.Location = location;
      this.PreviewImage = previewImage;
      this.DefaultMediaDescriptorLogicalName = defaultMediaDescriptorLogicalName;
      this.CheckAvailability = checkAvailability;
      this.GetRequiredSpace = getRequiredSpace;
      // Wraps the typed factory so it fits the base property's IAcquisitionContext signature. The
      // factory is only called when the delegate is invoked, not here.
      this.AcquisitionContextFactory = (order) => acquisitionContextFactory(order);
    }
  }
}
