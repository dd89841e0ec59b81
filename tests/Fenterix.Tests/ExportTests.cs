using System;
using System.Linq;
using System.Runtime.InteropServices;
using VelnoLin.Tools;
using VelnoLin.Tools.Messaging.Email;
using Xunit;

namespace Fenterix.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// The Outlook interop interfaces that MapiEmailService calls declare only the members used, with their DispIds:
        /// each is a dispatch interface, so that a call binds by its DispId and not by the vtable slot of its place in
        /// the declaration (issue 42).
        /// </summary>
        [Fact]
        public void TheOutlookInteropInterfacesBindByDispId()
        {
            var interfaces = typeof(MapiEmailService).Assembly.GetLoadableTypes()
                .Where(type => type.IsInterface && type.Namespace == "Microsoft.Office.Interop.Outlook").ToList();

            Assert.Contains(interfaces, type => type.Name == "_MailItem");
            Assert.Empty(interfaces.Where(type => (type.GetCustomAttributes(typeof(InterfaceTypeAttribute), false).SingleOrDefault() as InterfaceTypeAttribute)?.Value
                != ComInterfaceType.InterfaceIsIDispatch).Select(type => type.Name));
        }
    }
}
