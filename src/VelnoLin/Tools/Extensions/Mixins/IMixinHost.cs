namespace VelnoLin.Tools.Extensions.Mixins
{
    /// <summary>
    /// Gives a host object access to its mixin container.
    /// </summary>
    public interface IMixinHost
    {
        // ReSharper disable once UnusedMember.Global
        MixinContainer MixinContainer { get; }
    }
}
