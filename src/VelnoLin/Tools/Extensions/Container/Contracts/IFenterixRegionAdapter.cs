namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    /// <summary>
    /// A region adapter as bootstrapper configurations hand it to <see cref="IFenterixRegionAdapterMappings"/>,
    /// without naming the UI framework that adapts the control.
    /// </summary>
    public interface IFenterixRegionAdapter
    {
    }
}
