using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Tools.Domain.Core
{
    /// <summary>
    /// The native spline type cannot carry a mapper of its own, so its class map is defined in the static
    /// mapper and reached as CatmullRomSpline.GenericClassMap, where a mapped class would keep it.
    /// </summary>
    public static class CatmullRomSplineMap
    {
        extension(CatmullRomSpline)
        {
            /// <summary>Defines (version 1) and returns the class map of CatmullRomSpline.</summary>
            public static IGenericClassMapBuilder<CatmullRomSpline> GenericClassMap =>
                GenericTypeMapper.DefineStaticMap<CatmullRomSpline>(1, "VelnoLin.Tools.CppCliLib.CatmullRomSpline");
        }
    }
}
