using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Evvovik.Business.Sidexis3GApp;
using Evvovik.Presentation.Sidexis3GApp.MenuBar;
using Evvovik.Sidexis.Client;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Common.Registration;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The main menu (Evvovik.Presentation.Sidexis3GApp's menu bar, in the company logo's popup) and a plug-in's tray icon (Evvovik.Sidexis.Presentation.Common.Traybar's command tray item).
    /// WPF does not load under Mono, nor the commands (they hold a WPF brush): the views and the module's dictionary are
    /// read as XML, the code and registrations with Cecil.
    /// </summary>
    public class MenuBarTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        private static readonly ModuleDefinition Library = ExaminationViewsTests.Library;

        /// <summary>
        /// The menu bar view model offers the global commands that the application registers as it initializes (help,
        /// window mode, close; not its F1 key command) and the tools area's and the settings explorer's, which their
        /// controllers register later, in their order, as its model's registered commands change. The commands hold a WPF brush, which stops them under
        /// Mono: what the application and the controller create, and what the view model reads of its model, are read
        /// from the library.
        /// </summary>
        [Fact]
        public void TheMenuOffersTheGlobalCommandsOfTheApplicationAndTheSettingsExplorerInTheirOrder()
        {
            var application = Library.GetType(typeof(Sidexis3GApp).FullName);
            var menu = Created(application.Methods.Single(m => m.Name == "RegisterAppStandardCommands"))
                .Concat(Created(Library.GetType("Evvovik.SettingsExplorer.Client.SettingsExplorerController").Methods.Single(m => m.IsConstructor)))
                .Concat(Created(Library.GetType("Evvovik.ToolsArea.Client.ToolsAreaController").Methods.Single(m => m.Name == "CreateAndRegisterToolsAreaCommandAndButton"))).ToList();
            var key = Created(application.Methods.Single(m => m.Name == "CreateKeyCommands")).Single();
            Assert.Equal(new[] { "HelpChoice", "ToolsArea", "SettingsExplorer", "Sidexis3GWindowModeToggle", "Sidexis3GCloseApp" }, menu.OrderBy(c => int.Parse(c.OrderHint)).Select(c => c.Key));

            var viewModel = Library.GetType(typeof(MenuBarViewModel).FullName);
            var code = viewModel.NestedTypes.Concat(new[] { viewModel }).SelectMany(t => t.Methods).Where(m => m.HasBody).SelectMany(m => m.Body.Instructions).ToList();
            var categories = code.Where(i => i.OpCode == OpCodes.Ldc_I4).Select(i => (int)i.Operand).ToList();
            Assert.Empty(menu.Select(c => c.Category).Except(categories));
            Assert.DoesNotContain(key.Category, categories);
            Assert.Contains(code, i => (i.Operand as MethodReference)?.Name == "get_OrderHint" && (i.Next.Operand as MethodReference)?.FullName == "System.Int32 System.Int32::Parse(System.String)");
            Assert.Contains(code, i => (i.Operand as MethodReference)?.Name == nameof(Enumerable.OrderBy));
            Assert.Contains(code, i => (i.Operand as MethodReference)?.FullName == "System.Void Evvovik.Presentation.Sidexis3GApp.CommandViewModel::.ctor(VelnoLin.Tools.Commands.Contracts.IFenterixCommand)");

            // The handler of RegisteredCommandsChanged reads the model's global commands into Commands; a new model is read too.
            var handler = ((MethodReference)code.Single(i => (i.Operand as MethodReference)?.Name == "add_RegisteredCommandsChanged").Previous.Previous.Operand).Resolve();
            var read = handler.Body.Instructions.Single(i => (i.Operand as MethodReference)?.Name == nameof(IFenterixCommandManager.GetRegisteredCommands));
            Assert.Equal("System.Guid System.Guid::Empty", (read.Previous.Operand as FieldReference)?.FullName);
            Assert.Contains(handler.Body.Instructions, i => (i.Operand as MethodReference)?.Name == "set_Commands");
            Assert.Contains(viewModel.Methods.Single(m => m.Name == "ModelChanged").Body.Instructions, i => i.OpCode == OpCodes.Call && i.Operand == handler);
        }

        /// <summary>
        /// The help item of the menu also offers the about entries that the about dialog registrar collects (the product's,
        /// a plug-in's through the shell registrar), again as they change; an entry's button hands it to the view model's
        /// command, which opens the entry's control through the dialog service.
        /// </summary>
        [Fact]
        public void TheMenuOffersTheAboutEntriesAndOpensTheirControlsThroughTheDialogService()
        {
            var help = ExaminationViewsTests.ModuleTemplates("Evvovik.Presentation.Sidexis3GApp.Sidexis3GAppPresentationModule")
                .Single(t => (string)t.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")) == "Sidexis_HelpMenuBarItem");
            var about = help.Descendants(XName.Get("ItemsControl", Presentation)).Single(e => ((string)e.Attribute("ItemsSource")).Contains("AboutEntries"));
            Assert.Equal("{Binding DataContext.AboutEntries, RelativeSource={RelativeSource AncestorType=UserControl}}", (string)about.Attribute("ItemsSource"));
            Assert.Equal("{Binding DataContext.ShowAboutEntryCommand, RelativeSource={RelativeSource AncestorType=UserControl}}", (string)about.Attribute("Tag"));
            var button = about.Descendants(XName.Get("Button", Presentation)).Single();
            Assert.Equal("{Binding Tag, RelativeSource={RelativeSource AncestorType=ItemsControl}}", (string)button.Attribute("Command"));
            Assert.Equal("{Binding}", (string)button.Attribute("CommandParameter"));
            Assert.NotNull(Property("VelnoLin.Shell.Contracts.Dialog.DialogRegistration", Bound(button, "Content")));

            var viewModel = Library.GetType(typeof(MenuBarViewModel).FullName);
            var calls = viewModel.NestedTypes.Concat(new[] { viewModel }).SelectMany(t => t.Methods).Where(m => m.HasBody).SelectMany(m => m.Body.Instructions)
                .Select(i => (i.Operand as MethodReference)?.FullName).Where(n => n != null).ToList();
            Assert.Contains("System.Collections.Generic.IEnumerable`1<VelnoLin.Shell.Contracts.Dialog.DialogRegistration> VelnoLin.Shell.Contracts.Dialog.IAboutDialogRegistrar::get_Registrations()",
                Assert.Single(viewModel.Properties, p => p.Name == "AboutEntries").GetMethod.Body.Instructions.Select(i => (i.Operand as MethodReference)?.FullName));
            Assert.Contains("System.Void VelnoLin.Shell.Contracts.Dialog.IAboutDialogRegistrar::add_RegistrationsChanged(System.Action)", calls);
            Assert.Contains(calls, c => c.StartsWith("VelnoLin.Shell.Contracts.Dialog.IDialog VelnoLin.Shell.Contracts.Dialog.IDialogService::CreateModalDialog("));
            Assert.Contains("System.Windows.UIElement VelnoLin.Shell.Contracts.Dialog.DialogRegistration::get_DialogControl()", calls);
            Assert.Contains("System.Void VelnoLin.Shell.Contracts.Dialog.IDialog::Show()", calls);
            Assert.NotNull(Property(viewModel.FullName, "ShowAboutEntryCommand"));
        }

        /// <summary>
        /// A menu command (settings, disabled while a patient is open; close) tells its buttons to ask again whether it can
        /// run whenever WPF suggests a re-query, as the presentation layer's commands do: a patient opened or closed
        /// enables or disables it without anyone raising its event.
        /// </summary>
        [Fact]
        public void AMenuCommandsButtonsAskAgainAsWpfSuggests()
        {
            var add = Library.GetType("VelnoLin.Tools.Commands.FenterixCommand").Events.Single(e => e.Name == "CanExecuteChanged").AddMethod;
            Assert.Contains(add.Body.Instructions, i => (i.Operand as MethodReference)?.FullName == "System.Void System.Windows.Input.CommandManager::add_RequerySuggested(System.EventHandler)");
        }

        /// <summary>
        /// The commands that a method creates (CreateCommand): each one's key and category (the last string and number
        /// before the call) and the order hint that the method sets on it.
        /// </summary>
        private static IEnumerable<(string Key, int Category, string OrderHint)> Created(MethodDefinition method)
        {
            var code = method.Body.Instructions;
            var creates = code.Where(i => (i.Operand as MethodReference)?.Name == nameof(IFenterixCommandManager.CreateCommand)).ToList();
            foreach (var create in creates)
            {
                var before = new List<Instruction>();
                for (var i = create.Previous; i != null && !creates.Contains(i); i = i.Previous)
                    before.Add(i);
                var after = code.Skip(code.IndexOf(create)).TakeWhile(i => i == create || !creates.Contains(i));
                yield return ((string)before.First(i => i.OpCode == OpCodes.Ldstr).Operand, (int)before.First(i => i.OpCode == OpCodes.Ldc_I4).Operand,
                    (string)after.FirstOrDefault(i => (i.Operand as MethodReference)?.Name == "set_OrderHint")?.Previous.Operand);
            }
        }

        /// <summary>
        /// The menu bar's view lists its view model's commands through the template selector, and the module's dictionary
        /// (the page that its URI names in the library) holds the templates that the selector looks up for them: the
        /// general item, a button on the command's view model's command with its image and tooltip, and the help item,
        /// which offers the menu bar view model's help items as the command's parameter.
        /// </summary>
        [Fact]
        public void TheMenuViewListsItsCommandsThroughTheTemplatesOfTheModulesDictionary()
        {
            var view = LightDeskViewsTests.Load("src/Evvovik/Presentation/Sidexis3GApp/MenuBar/MenuBarView.xaml").Descendants(XName.Get("ItemsControl", Presentation)).Single();
            Assert.Equal("Commands", Bound(view, "ItemsSource"));
            Assert.NotNull(Property("Evvovik.Presentation.Sidexis3GApp.MenuBar.MenuBarViewModel", "Commands"));
            Assert.Equal("CommandButtonTemplateSelector", view.Descendants().Single(e => e.Parent.Name.LocalName == "ItemsControl.ItemTemplateSelector").Name.LocalName);

            var templates = ExaminationViewsTests.ModuleTemplates("Evvovik.Presentation.Sidexis3GApp.Sidexis3GAppPresentationModule")
                .ToDictionary(t => (string)t.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")));
            var looked = Library.GetType("Evvovik.Presentation.Sidexis3GApp.Converter.CommandButtonTemplateSelector").Methods.Where(m => m.HasBody)
                .SelectMany(m => m.Body.Instructions).Select(i => i.Operand).OfType<string>().Where(s => s.EndsWith("MenuBarItem")).ToList();
            // The window mode item may take the general one, which the selector falls back to.
            Assert.Empty(looked.Except(templates.Keys).Except(new[] { "Sidexis_ToggleWindowsStyleMenuBarItem" }));

            const string item = "Evvovik.Presentation.Sidexis3GApp.CommandViewModel";
            var button = templates["Sidexis_MenuBarItem"].Descendants(XName.Get("Button", Presentation)).Single();
            Assert.Equal(new[] { "Command", "Command.Tooltip" }, new[] { Bound(button, "Command"), Bound(button, "ToolTip") });
            Assert.Equal("Image", Bound(button.Descendants(XName.Get("Image", Presentation)).Single(), "Source"));
            foreach (var template in templates.Values)
            {
                foreach (var path in template.Descendants().Where(e => e.Ancestors().All(a => a.Name.LocalName != "ItemsControl")).SelectMany(e => e.Attributes())
                             .Select(a => Regex.Match(a.Value, @"^\{Binding ([\w.]+)\}$").Groups[1].Value).Where(p => p.Length > 0))
                {
                    var first = Property(item, path.Split('.')[0]);
                    Assert.True(first != null && (!path.Contains('.') || Property(typeof(IFenterixCommand).FullName, path.Split('.')[1]) != null), $"{path} of {item}");
                }
            }

            var help = templates["Sidexis_HelpMenuBarItem"].Descendants(XName.Get("ItemsControl", Presentation)).First();
            Assert.Equal("{Binding DataContext.HelpItems, RelativeSource={RelativeSource AncestorType=UserControl}}", (string)help.Attribute("ItemsSource"));
            Assert.NotNull(Property("Evvovik.Presentation.Sidexis3GApp.MenuBar.MenuBarViewModel", "HelpItems"));
            Assert.Equal("Command", Bound(help, "Tag"));
            var helpButton = help.Descendants(XName.Get("Button", Presentation)).Single();
            Assert.Equal("{Binding Tag, RelativeSource={RelativeSource AncestorType=ItemsControl}}", (string)helpButton.Attribute("Command"));
            Assert.Equal("{Binding}", (string)helpButton.Attribute("CommandParameter"));
            Assert.NotNull(Property("VelnoLin.Shell.Contracts.Help.HelpItem", Bound(helpButton, "Content")));
        }

        /// <summary>
        /// A V1/V2 plug-in's tray icon (IViewService.RegisterTrayIcon): the view and view model that the layout manager
        /// creates for it (LayoutManagerExtensions.CreateCommandTraybarItem) are registered by the client's configuration,
        /// as the library's classes of them, whose constructors take what the client's configurations register; the view
        /// binds its view model's command and content.
        /// </summary>
        [Fact]
        public void APluginsTrayIconIsRegisteredInTheClientAndBindsItsCommandAndContent()
        {
            var created = (GenericInstanceMethod)Library.GetType("Evvovik.Sidexis.Presentation.Common.Traybar.LayoutManagerExtensions").Methods.Single(m => m.Name == "CreateCommandTraybarItem")
                .Body.Instructions.Single(i => (i.Operand as MethodReference)?.Name == "CreateLayoutableView").Operand;
            var configurations = ClientMappings.GetMappings(RestRole.Standalone, new string[0]).Select(c => Library.GetType(c.GetType().FullName)).ToList();
            var registrations = configurations.SelectMany(c => ClientContainerTests.Calls(c, m => m.Name.StartsWith("Register") || m.Name == "SetRole"))
                .Select(i => i.Operand).OfType<GenericInstanceMethod>().Select(m => m.GenericArguments.Select(t => t.FullName).ToList()).ToList();
            var client = ClientContainerTests.Calls(Library.GetType(typeof(ClientConfiguration).FullName), m => m.Name == "Register").Select(i => i.Operand)
                .OfType<GenericInstanceMethod>().Where(m => m.GenericArguments.Count == 2).ToDictionary(m => m.GenericArguments[0].FullName, m => m.GenericArguments[1].Resolve());

            foreach (var contract in created.GenericArguments.Take(2))
            {
                Assert.True(client.TryGetValue(contract.FullName, out var type), contract.FullName);
                Assert.Contains(ClientContainerTests.BaseTypes(type).SelectMany(t => t.Interfaces), i => i.FullName == contract.FullName);
                var parameters = type.Methods.Where(m => m.IsConstructor && m.IsPublic).SelectMany(m => m.Parameters).Select(p => p.ParameterType.FullName);
                Assert.Empty(parameters.Where(p => !registrations.Any(r => r.Contains(p))));
            }

            var view = LightDeskViewsTests.Load("src/Evvovik/Sidexis/Presentation/Common/Traybar/CommandTraybarItemView.xaml");
            Assert.Equal(new[] { "Command", "Content" }, new[] { Bound(view, "Command"), Bound(view, "Content") });
            Assert.Empty(view.Attributes().Select(a => Regex.Match(a.Value, @"^\{Binding (\w+)\}$").Groups[1].Value)
                .Where(p => p.Length > 0 && Property("Evvovik.Sidexis.Presentation.Common.Traybar.CommandTraybarItemViewModel", p) == null));
        }

        /// <summary>The path that an attribute binds ({Binding Path}), or null.</summary>
        internal static string Bound(XElement element, string attribute) =>
            Regex.Match((string)element.Attribute(attribute) ?? "", @"^\{Binding ([\w.]+)\}$") is var m && m.Success ? m.Groups[1].Value : null;

        private static PropertyDefinition Property(string type, string name) => LightDeskViewsTests.Property(Library.GetType(type), name);
    }
}
