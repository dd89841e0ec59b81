// A stand-in for the TruePath.SmallBasics library: the code of this tree imports its namespace but calls nothing from it (what the
// importing files call binds to the project's own code), so the namespace alone is here. A namespace exists in an
// assembly only through a type, hence the one internal type below.
namespace TruePath.SmallBasics
{
    internal static class NamespaceHolder
    {
    }
}
