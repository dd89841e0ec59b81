namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// Creates a new layout provider for a layout mode.
    /// </summary>
    public interface IImaging3DLayoutProviderFactory
    {
        IImaging3DLayoutProvider<IImaging3DLayout> Create(Imaging3DLayoutModus imaging3DLayoutModus);
    }
}
