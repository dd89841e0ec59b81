/*
 * Declares an empty module registered under the name Business.Imaging3D, with no members of its
 * own.
 */
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace Evvovik.Business.Imaging3D
{
    [FenterixModule(ModuleName = "Business.Imaging3D")]
    public class MediaDisplayModule : FenterixModuleBase
    {
    }
}
