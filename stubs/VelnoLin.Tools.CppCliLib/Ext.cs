// Stand-in for the namespaces VelnoLin.Tools.CppCliLib.Ext.Dom.Events, .Ext.Windows and .Extensions of the
// native C++/CLI library VelnoLin.Tools.CppCliLib. The files of the project import them but use none of their
// types; each namespace holds one marker class so that the imports resolve. Nothing else.
namespace VelnoLin.Tools.CppCliLib.Ext.Dom.Events
{
    internal static class NamespaceMarker
    {
    }
}

namespace VelnoLin.Tools.CppCliLib.Ext.Windows
{
    internal static class NamespaceMarker
    {
    }
}

namespace VelnoLin.Tools.CppCliLib.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
