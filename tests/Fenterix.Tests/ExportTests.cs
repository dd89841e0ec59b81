using System;
using System.Linq;
using System.Runtime.InteropServices;
using Mono.Cecil;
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

        /// <summary>
        /// The folder export's worker asks from its task whether to overwrite a file that stands in the folder: the shell's
        /// options dialog shows its window through the UI thread's dispatcher, not on the calling thread (a window, and
        /// the application's windows that it looks for its owner, belong to the UI thread).
        /// </summary>
        [Fact]
        public void TheOptionsDialogIsShownThroughTheDispatcher()
        {
            var show = ExaminationViewsTests.Library.GetType("VelnoLin.Shell.Dialog.DialogServiceModel").Methods
                .Single(m => m.Name == "ShowOptionsDialog" && m.Parameters.Count == 5).Body.Instructions.Select(i => i.Operand).OfType<MethodReference>().ToList();

            Assert.Contains(show, m => m.Name == "Invoke" && m.DeclaringType.FullName == "System.Windows.Threading.Dispatcher");
            Assert.DoesNotContain(show, m => m.Name == "ShowDialog");
        }
    }
}
