// Part of the SMO stand-in (see ServerConnection.cs): the exceptions of SMO's other namespaces that the code throws,
// and the RegSvrEnum namespace, which the code imports but takes nothing from.
using System;

namespace Microsoft.SqlServer.Management.Dmf
{
    public class InvalidOperandException : Exception
    {
        public InvalidOperandException(string message) : base(message)
        {
        }

        public InvalidOperandException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

namespace Microsoft.SqlServer.Management.HadrModel
{
    public class ShareValidationException : Exception
    {
        public ShareValidationException(string message) : base(message)
        {
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo.RegSvrEnum
{
    internal static class NamespaceMarker
    {
    }
}
