/*
 * Declares the Business.MediaDisplay module to the modularity framework; the module adds no
 * behaviour of its own.
 */
namespace Evvovik.Business.MediaDisplay
{
    using VelnoLin.Tools.Extensions.Modularity;
    using VelnoLin.Tools.Extensions.Modularity.Contracts;

    [FenterixModule(ModuleName = "Business.MediaDisplay")]
    public class MediaDisplayModule : FenterixModuleBase
    {
    }
}
