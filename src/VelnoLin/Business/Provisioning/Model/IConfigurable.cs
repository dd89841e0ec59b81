/*
 * Contravariant contract: apply settings with Configure, and a separate Assert method.
 */
using VelnoLin.Business.Provisioning.Configuration.Settings;

namespace VelnoLin.Business.Provisioning.Model
{
  public interface IConfigurable<in TSettings> where TSettings : ISettings
  {
    void Configure(TSettings settings);

    void Assert();
  }
}
