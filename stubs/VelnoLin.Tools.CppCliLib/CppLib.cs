// Stand-in for the native C++ types of VelnoLin.Tools.CppLib as the metadata of the C++/CLI library
// VelnoLin.Tools.CppCliLib carries them: opaque structs that the renderer code only holds pointers to
// (a mesh's vertex records, a point, a 32-bit image). They have no members and nothing reads them.
namespace VelnoLin.Tools.CppLib
{
    /// <summary>The native vertex record of a mesh with position and normal.</summary>
    public struct CppRecord24
    {
    }

    /// <summary>The native vertex record of a mesh with position, normal and texture coordinates.</summary>
    public struct CppRecord25
    {
    }

    /// <summary>A native 3D point (three floats).</summary>
    public struct kg
    {
    }

    /// <summary>The native 32-bit image behind Image2DUIntCli.</summary>
    public struct Image2DUInt
    {
    }
}
