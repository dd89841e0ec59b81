using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Evvovik.Sidexis.Client;
using Microsoft.Practices.Prism.Regions;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The client's layout manager places a registered view in the region that its category names (RegionMappingManager
    /// files each region under the category that its name parses to); the bootstrapper creates the regions that the
    /// shell's elements name through the adapters that ClientConfiguration maps. WPF does not load under Mono, so the
    /// categories are read from the library with Cecil, and the region names from the library's XAML.
    /// </summary>
    public class ShellRegionTests
    {
        // Named, not loaded: their members name WPF types.
        private const string LayoutableViewType = "VelnoLin.Shell.Contracts.Layout.LayoutableView";
        private const string LayoutManagerType = "VelnoLin.Shell.Contracts.Layout.ILayoutManager";

        private static readonly ModuleDefinition Library = ModuleDefinition.ReadModule(typeof(ClientConfiguration).Assembly.Location);
        private static readonly List<TypeDefinition> Types = Library.GetTypes().ToList();
        private static readonly List<Instruction> CallInstructions = Types.SelectMany(type => type.Methods).Where(method => method.HasBody)
            .SelectMany(method => method.Body.Instructions).Where(i => i.OpCode.FlowControl == FlowControl.Call).ToList();

        /// <summary>
        /// F1 in the settings explorer runs the explorer's help command: its controller registers the F1 command under the
        /// id of the view it shows (ISupportsHelp), and the shell's key handler looks the pressed shortcut up under the id
        /// of the view around the focused element.
        /// </summary>
        [Fact]
        public void AShortcutRegisteredUnderAShownViewsIdRunsWhileThatViewIsShown()
        {
            var view = Library.GetType("Evvovik.SettingsExplorer.Client.SettingsExplorerView");
            Assert.Contains(view.Interfaces, i => i.FullName == "VelnoLin.Shell.Contracts.Help.ISupportsHelp");
            var register = Library.GetType("Evvovik.SettingsExplorer.Client.SettingsExplorerController").Methods.Single(m => m.Name == "RegisterHelpForSettings")
                .Body.Instructions.Single(i => (i.Operand as MethodReference)?.Name == "RegisterCommand");
            Assert.Equal("GetContentId", ((MethodReference)register.Previous.Operand).Name);

            var keyDown = Library.GetType("VelnoLin.Presentation.Shell.Shell").Methods.Single(m => m.Name == "OnPreviewKeyDown").Body.Instructions;
            Assert.Single(keyDown, i => (i.Operand as MethodReference)?.FullName == "System.Guid VelnoLin.Shell.Contracts.Help.ISupportsHelp::GetContentId()");
        }

        /// <summary>
        /// Escape, Ctrl+W and Ctrl+C in a desk: the light desk, compare desk and 3D examination register the cancel, close
        /// and copy commands under the id of their view, the one that the layout manager shows as its current workspace; the
        /// shell's key handler looks a shortcut up under that id wherever the focus lies (nothing focuses the compare desk's
        /// view, nor the light desk's with a tool picked), but for a text input (TextBoxBase, PasswordBox: the diagnosis
        /// panel's cells), where a key typed reaches the field, and for the shell's modal layers (the input lock stands in
        /// the top-most one over the desk), and among the global ones (F1's help) where it finds none there: the command
        /// manager also looks among the global ones for a view that registers commands but none for the shortcut.
        /// </summary>
        [Fact]
        public void AShortcutPressedInTheShownWorkspaceRunsItsCommandElseTheGlobalOne()
        {
            var register = Method("Evvovik.Sidexis.Business.Common.MediaWorkspace.SidexisMediaWorkspaceBase", "RegisterCommonCommands").Body.Instructions
                .Where(i => (i.Operand as MethodReference)?.Name == "RegisterCommonCommand").ToList();
            Assert.Equal(3, register.Count);
            Assert.All(register, call => Assert.Equal(LayoutableViewType + "::get_Id", ((MethodReference)call.Previous.Operand).DeclaringType.FullName + "::" + ((MethodReference)call.Previous.Operand).Name));

            var keyDown = Method("VelnoLin.Presentation.Shell.Shell", "OnPreviewKeyDown").Body.Instructions;
            var lookups = keyDown.Where(i => (i.Operand as MethodReference)?.Name == "GetCommandByShortcut").ToList();
            Assert.Equal(2, lookups.Count);
            var workspace = keyDown.Single(i => (i.Operand as MethodReference)?.FullName == LayoutableViewType + " " + LayoutManagerType + "::get_CurrentWorkspace()");
            Assert.Contains(keyDown, i => keyDown.IndexOf(i) > keyDown.IndexOf(workspace) && keyDown.IndexOf(i) < keyDown.IndexOf(lookups[0])
                && (i.Operand as MethodReference)?.FullName == "System.Guid " + LayoutableViewType + "::get_Id()");
            Assert.DoesNotContain(keyDown, i => (i.Operand as MethodReference)?.FullName == "System.Object " + LayoutableViewType + "::get_View()");
            var inputs = keyDown.Where(i => (i.Operand as MethodReference)?.FullName == "System.Windows.IInputElement System.Windows.Input.Keyboard::get_FocusedElement()").Select(i => i.Next).ToList();
            Assert.Equal(new[] { "System.Windows.Controls.Primitives.TextBoxBase", "System.Windows.Controls.PasswordBox" }, inputs.Select(i => ((TypeReference)i.Operand).FullName));
            var layers = keyDown.Where(i => (i.Operand as MethodReference)?.Name == "get_IsKeyboardFocusWithin").ToList();
            Assert.Equal(new[] { "ModalLayerGrid", "TransparentModalLayerGrid", "TopMostGrid" }, layers.Select(i => ((FieldReference)i.Previous.Operand).Name));
            Assert.All(inputs.Concat(layers), i => Assert.Equal("System.Guid System.Guid::Empty", ((FieldReference)((Instruction)i.Next.Operand).Operand).FullName));
            Assert.Equal("System.Guid System.Guid::Empty", ((FieldReference)lookups[1].Previous.Operand).FullName);
            Assert.Equal(OpCodes.Brtrue_S, lookups[0].Next.Next.OpCode);
            Assert.Same(lookups[1].Next, lookups[0].Next.Next.Operand);
        }

        /// <summary>
        /// F1 in a desk: the global F1 command shows the help registered under the description of the current workspace's
        /// view; the light desk, compare desk and 3D examination register their view's help where they register its
        /// common commands.
        /// </summary>
        [Fact]
        public void EachDeskRegistersItsViewsHelpWhereItRegistersItsCommands()
        {
            var desks = Types.SelectMany(t => t.Methods).Where(m => m.HasBody && m.Body.Instructions.Any(i => (i.Operand as MethodReference)?.FullName
                == "System.Void Evvovik.Sidexis.Business.Common.MediaWorkspace.SidexisMediaWorkspaceBase::RegisterCommonCommands(" + LayoutableViewType + ")")).ToList();
            Assert.Equal(3, desks.Count);
            Assert.All(desks, desk => Assert.Contains(desk.Body.Instructions, i => (i.Operand as MethodReference)?.Name == "RegisterContextHelp"));
        }

        /// <summary>
        /// The main menu's Exit entry publishes AppCloseRequest (CloseApplicationWorkflowStep); the shell answers it by
        /// telling the session manager (ApplicationExit: it closes the current session) and itself (AppClosingEvent: it
        /// unregisters its views and fades out), and the program ends once the fade has run.
        /// </summary>
        [Fact]
        public void TheExitEntrysCloseRequestClosesTheSessionAndTheShellAndEndsTheProgram()
        {
            const string shellEvents = "VelnoLin.Presentation.Shell.Contracts.Events.ShellEvents/", exit = "VelnoLin.Tools.Extensions.Modularity.ApplicationEvents/ApplicationExit";
            Assert.True(Publishes(Types.Single(t => t.Name == "CloseApplicationWorkflowStep").Methods.Single(m => m.Name == "Perform" && !m.HasParameters), shellEvents + "AppCloseRequest"));
            var answer = Assert.Single(Subscribers(shellEvents + "AppCloseRequest"));
            Assert.True(Publishes(answer, exit) && Publishes(answer, shellEvents + "AppClosingEvent"));
            Assert.Contains(Subscribers(exit), m => m.DeclaringType.FullName == "VelnoLin.Business.MediaManagement.MediaSession.MediaSessionManager");
            Assert.Contains(Subscribers(shellEvents + "AppClosingEvent"), m => m == Method("VelnoLin.Presentation.Shell.Shell", "OnApplicationClose"));
            Assert.Contains(Method("VelnoLin.Presentation.Shell.Shell", "FormFadeOutCompleted").Body.Instructions,
                i => (i.Operand as MethodReference)?.FullName == "System.Void System.Windows.Application::Shutdown()");
        }

        /// <summary>
        /// Each category that the library hands to a layoutable view (a LayoutableView it constructs, or one that the
        /// layout manager creates), where the class that names the category, or one whose method returns that view,
        /// registers views with the layout manager, has a region in the shell or in a view (a screen's: the Workspace
        /// region of the work area).
        /// </summary>
        [Fact]
        public void EachCategoryOfARegisteredViewHasARegion()
        {
            var regions = new HashSet<string>(RegionElements().Select(element => element.Region));
            if (regions.Contains(nameof(ContextCategory.Workspace)))
            {
                regions.UnionWith(ContextCategories.WorkArea.Select(category => category.ToString()));
            }

            var categories = new Dictionary<string, HashSet<string>>();
            foreach (var call in CallInstructions.Where(IsViewCreation))
            {
                var method = (MethodReference)call.Operand;
                var index = method.Parameters.ToList().FindIndex(parameter => parameter.ParameterType.Name == nameof(ContextCategory));
                foreach (var (category, at) in Constants(Producer(call, method.Parameters.Count - index - 1), 0).Where(c => Registers(c.at, 0)))
                {
                    if (!categories.ContainsKey(category))
                    {
                        categories[category] = new HashSet<string>();
                    }

                    categories[category].Add(at.DeclaringType.FullName);
                }
            }

            Assert.Contains(nameof(ContextCategory.Overlay2), categories.Keys);
            Assert.Empty(categories.Where(category => !regions.Contains(category.Key)).Select(category => $"{category.Key} ({string.Join(", ", category.Value)})"));
        }

        /// <summary>
        /// The adapter that creates an element's region is mapped for its type or a base type.
        /// </summary>
        [Fact]
        public void ClientConfigurationMapsAnAdapterForEachElementThatNamesARegion()
        {
            var mapped = new HashSet<string>(Types.Single(type => type.FullName == typeof(ClientConfiguration).FullName).Methods
                .Single(method => method.Name == nameof(ClientConfiguration.ConfigureRegionAdapterMappings)).Body.Instructions
                .Where(i => i.OpCode == OpCodes.Ldtoken).Select(i => ((TypeReference)i.Operand).FullName));

            var elements = RegionElements().ToList();
            Assert.NotEmpty(elements);
            Assert.Empty(elements.Where(element => !BaseTypes(element.Type).Any(mapped.Contains)).Select(element => $"{element.Type} {element.Region} ({element.File})"));
        }

        /// <summary>
        /// The screens share the work area: the region mapping manager files the Workspace region under each category
        /// of a screen (ContextCategories.WorkArea) and no XAML names another region for one; the adapter of the
        /// region's element creates Prism's SingleActiveRegion, in which activating a view deactivates the active one;
        /// the layout manager makes the view activated in that region the current workspace. The toolbars beside the
        /// screens are docked in a panel of their own.
        /// </summary>
        [Fact]
        public void EachScreenCategoryReachesTheOneWorkAreaRegionWhoseViewIsTheCurrentWorkspace()
        {
            var screens = new[]
            {
                ContextCategory.Workspace, ContextCategory.Main, ContextCategory.Content, ContextCategory.PatientView,
                ContextCategory.MediaManagement, ContextCategory.All, ContextCategory.Examination3D, ContextCategory.Presentation,
                ContextCategory.Datasheet, ContextCategory.ExportImages, ContextCategory.EmailExport, ContextCategory.FrontEnd,
                ContextCategory.ImageAnalysis, ContextCategory.PanoramaExam,
            };
            Assert.Subset(new HashSet<ContextCategory>(ContextCategories.WorkArea), new HashSet<ContextCategory>(screens));

            // The compare desk is a screen of the work area too; the toolbars shown beside a screen (each toolbar
            // visibility controller's category) are docked in one panel beside it, none in the work area.
            var compare = CallInstructions.Single(call => IsViewCreation(call) && Method(call).DeclaringType.FullName == "Evvovik.Business.MediaCompare.MediaCompareModel");
            Assert.Contains((ContextCategory)Constant(Producer(compare, 2)), ContextCategories.WorkArea);
            var toolbars = Types.Where(type => type.BaseType?.GetElementType().FullName == "Evvovik.Sidexis.Business.Common.ToolbarVisibilityController`2")
                .ToDictionary(type => type.Name, type => (ContextCategory)Constant(Producer(type.Methods.Single(m => m.IsConstructor).Body.Instructions
                    .Single(i => i.OpCode == OpCodes.Call && ((MethodReference)i.Operand).Name == ".ctor"), 3)));
            Assert.Contains("MediaCompareToolbarVisibilityController", toolbars.Keys);
            Assert.Empty(toolbars.Where(toolbar => ContextCategories.WorkArea.Contains(toolbar.Value)));
            var shell = XDocument.Load(Path.Combine(ThemeDictionaryTests.Root, "src/VelnoLin/Presentation/Shell/Shell.xaml"));
            var docks = toolbars.Values.Select(toolbar => shell.Descendants().Single(element => element.Attributes()
                .Any(attribute => attribute.Name.LocalName == "RegionManager.RegionName" && attribute.Value == toolbar.ToString())).Parent).Distinct();
            Assert.Equal("DockPanel", Assert.Single(docks).Name.LocalName);
            Assert.Contains(Method("VelnoLin.Shell.Layout.RegionMappingManager", "Register").Body.Instructions, i => i.OpCode == OpCodes.Ldsfld
                && i.Operand is FieldReference field && field.Name == nameof(ContextCategories.WorkArea) && field.DeclaringType.FullName == typeof(ContextCategories).FullName);

            var workArea = Assert.Single(RegionElements(), element => ContextCategories.WorkArea.Any(category => category.ToString() == element.Region));
            Assert.Equal(nameof(ContextCategory.Workspace), workArea.Region);

            // The adapter that ClientConfiguration maps for the element's type (the Resolve after its ldtoken), and the
            // region that it creates.
            var mapping = Method(typeof(ClientConfiguration).FullName, nameof(ClientConfiguration.ConfigureRegionAdapterMappings)).Body.Instructions
                .First(i => i.OpCode == OpCodes.Ldtoken && BaseTypes(workArea.Type).Contains(((TypeReference)i.Operand).FullName));
            var adapter = ((GenericInstanceMethod)Following(mapping).First(i => i.Operand is GenericInstanceMethod resolve && resolve.Name == "Resolve").Operand).GenericArguments[0];
            var regionType = ((MethodReference)Method(adapter.FullName, "CreateRegion").Body.Instructions.Single(i => i.OpCode == OpCodes.Newobj).Operand).DeclaringType;
            Assert.Equal(typeof(SingleActiveRegion).FullName, regionType.FullName);

            // ActivateView sets the current workspace where the region is the one of the Workspace category.
            var activateView = Method("VelnoLin.Shell.Layout.LayoutManager", "ActivateView");
            Assert.Contains(activateView.Body.Instructions, i => i.Operand is MethodReference called && called.Name == "set_CurrentWorkspace");
            Assert.Contains(activateView.Body.Instructions, i => Pops(i) == 2 && new[] { Producer(i, 0), Producer(i, 1) } is var operands
                && operands.Any(o => o != null && Parameter(o, activateView) == 0)
                && operands.Any(o => o?.Operand is MethodReference getRegion && getRegion.Name == nameof(IRegionMappingManager.GetRegion)
                    && Constant(Producer(o, 0)) == (int)ContextCategory.Workspace));
        }

        private static MethodDefinition Method(string type, string name) => Types.Single(t => t.FullName == type).Methods.Single(m => m.Name == name);

        private static bool IsGetEvent(Instruction i, string @event) => i.Operand is GenericInstanceMethod g && g.Name == "GetEvent" && g.GenericArguments[0].FullName == @event;

        private static Instruction NextCall(Instruction i) => Following(i).First(n => n.OpCode == OpCodes.Call || n.OpCode == OpCodes.Callvirt);

        private static bool Publishes(MethodDefinition method, string @event) =>
            method.Body.Instructions.Any(i => IsGetEvent(i, @event) && ((MethodReference)NextCall(i).Operand).Name == "Publish");

        /// <summary>The handlers that the library subscribes to an event: the method whose delegate is made for Subscribe.</summary>
        private static IEnumerable<MethodDefinition> Subscribers(string @event) => Types.SelectMany(t => t.Methods).Where(m => m.HasBody)
            .SelectMany(m => m.Body.Instructions).Where(i => IsGetEvent(i, @event) && ((MethodReference)NextCall(i).Operand).Name == "Subscribe")
            .Select(i => ((MethodReference)Following(i).First(n => n.OpCode == OpCodes.Ldftn).Operand).Resolve());

        private static IEnumerable<Instruction> Following(Instruction instruction)
        {
            for (var i = instruction.Next; i != null; i = i.Next)
            {
                yield return i;
            }
        }

        private static IEnumerable<(string File, string Type, string Region)> RegionElements() =>
            Directory.GetFiles(Path.Combine(ThemeDictionaryTests.Root, "src"), "*.xaml", SearchOption.AllDirectories)
                .SelectMany(file => XDocument.Load(file).Descendants().SelectMany(element => element.Attributes()
                    .Where(attribute => attribute.Name.LocalName == "RegionManager.RegionName")
                    .Select(attribute => (file.Substring(ThemeDictionaryTests.Root.Length + 1), TypeName(element.Name), attribute.Value))));

        /// <summary>
        /// The full name of an element's type: of its clr-namespace, or, for WPF's own, the library's reference to it.
        /// </summary>
        private static string TypeName(XName name) => name.NamespaceName.StartsWith("clr-namespace:")
            ? name.NamespaceName.Substring(14).Split(';')[0] + "." + name.LocalName
            : Library.GetTypeReferences().First(type => type.Name == name.LocalName && type.Namespace.StartsWith("System.Windows")).FullName;

        /// <summary>
        /// The type and its base types, as far as the library holds them.
        /// </summary>
        private static IEnumerable<string> BaseTypes(string fullName)
        {
            yield return fullName;
            for (var type = Types.FirstOrDefault(t => t.FullName == fullName); type?.BaseType != null; type = type.BaseType.Scope == Library ? type.BaseType.Resolve() : null)
            {
                yield return type.BaseType.FullName;
            }
        }

        private static bool IsViewCreation(Instruction call)
        {
            var method = (MethodReference)call.Operand;
            return call.OpCode == OpCodes.Newobj && method.DeclaringType.FullName == LayoutableViewType
                || method.Name == nameof(ILayoutManager.CreateLayoutableView) && method.DeclaringType.FullName == LayoutManagerType;
        }

        /// <summary>
        /// The categories that a value can be, each with the method that names it: a constant, or followed back from a
        /// parameter to the arguments of the calls, from a field to what is stored in it, from a call to what it returns.
        /// </summary>
        private static IEnumerable<(string category, MethodDefinition at)> Constants(Instruction value, int depth)
        {
            var method = value == null || depth > 6 ? null : Method(value);
            if (method == null)
            {
                yield break;
            }

            var constant = Constant(value);
            if (constant != null)
            {
                yield return (Enum.GetName(typeof(ContextCategory), constant) ?? constant.ToString(), method);
                yield break;
            }

            IEnumerable<Instruction> sources = new Instruction[0];
            var parameter = Parameter(value, method);
            if (parameter >= 0)
            {
                sources = CallInstructions.Where(call => IsCallOf(call, method)).Select(call => Producer(call, method.Parameters.Count - parameter - 1));
            }
            else if (value.Operand is FieldReference field && (value.OpCode == OpCodes.Ldfld || value.OpCode == OpCodes.Ldsfld))
            {
                sources = Types.SelectMany(type => type.Methods).Where(m => m.HasBody).SelectMany(m => m.Body.Instructions)
                    .Where(i => (i.OpCode == OpCodes.Stfld || i.OpCode == OpCodes.Stsfld) && i.Operand is FieldReference stored
                        && stored.Name == field.Name && stored.DeclaringType.GetElementType().FullName == field.DeclaringType.GetElementType().FullName)
                    .Select(i => Producer(i, 0));
            }
            else if (value.OpCode.FlowControl == FlowControl.Call && Own((MethodReference)value.Operand) is MethodDefinition called && called.HasBody)
            {
                sources = called.Body.Instructions.Where(i => i.OpCode == OpCodes.Ret).Select(i => Producer(i, 0));
            }

            foreach (var source in sources.ToList())
            {
                foreach (var found in Constants(source, depth + 1))
                {
                    yield return found;
                }
            }
        }

        /// <summary>
        /// Whether the class of the method (or a base class) registers views, or a caller's does with the view that the
        /// method returns.
        /// </summary>
        private static bool Registers(MethodDefinition method, int depth)
        {
            var type = method.DeclaringType;
            while (type.DeclaringType != null)
            {
                type = type.DeclaringType;
            }

            if (ClientContainerTests.Calls(type, called => called.DeclaringType.FullName == LayoutManagerType
                    && (called.Name == nameof(ILayoutManager.RegisterView) || called.Name == nameof(ILayoutManager.TryRegisterView))).Any())
            {
                return true;
            }

            return depth < 3 && method.ReturnType.FullName == LayoutableViewType
                && CallInstructions.Where(call => IsCallOf(call, method)).Any(call => Registers(Method(call), depth + 1));
        }

        private static MethodDefinition Own(MethodReference method) => method.DeclaringType.GetElementType().Scope == Library ? method.Resolve() : null;

        private static readonly Dictionary<Instruction, MethodDefinition> Methods = Types.SelectMany(type => type.Methods).Where(method => method.HasBody)
            .SelectMany(method => method.Body.Instructions.Select(i => (i, method))).ToDictionary(p => p.i, p => p.method);

        private static MethodDefinition Method(Instruction instruction) => Methods.TryGetValue(instruction, out var method) ? method : null;

        /// <summary>
        /// Whether a call calls the method, or the method of an interface that the method's class implements.
        /// </summary>
        private static bool IsCallOf(Instruction call, MethodDefinition method)
        {
            var called = Own((MethodReference)call.Operand);
            return called == method || called != null && called.DeclaringType.IsInterface && called.Name == method.Name
                && called.Parameters.Count == method.Parameters.Count && method.DeclaringType.Interfaces.Any(i => i.FullName == called.DeclaringType.FullName);
        }

        private static int? Constant(Instruction i)
        {
            switch (i.OpCode.Code)
            {
                case Code.Ldc_I4:
                    return (int)i.Operand;
                case Code.Ldc_I4_S:
                    return (sbyte)i.Operand;
                default:
                    return i.OpCode.Code >= Code.Ldc_I4_M1 && i.OpCode.Code <= Code.Ldc_I4_8 ? i.OpCode.Code - Code.Ldc_I4_0 : (int?)null;
            }
        }

        /// <summary>
        /// The index of the parameter that the instruction loads, or -1.
        /// </summary>
        private static int Parameter(Instruction i, MethodDefinition method)
        {
            if (i.OpCode == OpCodes.Ldarg_S || i.OpCode == OpCodes.Ldarg)
            {
                return ((ParameterDefinition)i.Operand).Index;
            }

            return i.OpCode.Code >= Code.Ldarg_0 && i.OpCode.Code <= Code.Ldarg_3 ? i.OpCode.Code - Code.Ldarg_0 - (method.HasThis ? 1 : 0) : -1;
        }

        /// <summary>
        /// The instruction that pushed the value lying the given depth below the top of the stack before the
        /// instruction (straight-line code).
        /// </summary>
        internal static Instruction Producer(Instruction at, int depth)
        {
            for (var i = at.Previous; i != null; i = i.Previous)
            {
                var pushes = Pushes(i);
                if (depth < pushes)
                {
                    return i;
                }

                depth += Pops(i) - pushes;
            }

            return null;
        }

        private static int Pushes(Instruction i)
        {
            if (i.OpCode.FlowControl == FlowControl.Call)
            {
                return i.OpCode == OpCodes.Newobj || ((MethodReference)i.Operand).ReturnType.MetadataType != MetadataType.Void ? 1 : 0;
            }

            return i.OpCode.StackBehaviourPush == StackBehaviour.Push0 ? 0 : i.OpCode.StackBehaviourPush == StackBehaviour.Push1_push1 ? 2 : 1;
        }

        private static int Pops(Instruction i)
        {
            if (i.OpCode.FlowControl == FlowControl.Call)
            {
                var method = (MethodReference)i.Operand;
                return method.Parameters.Count + (method.HasThis && i.OpCode != OpCodes.Newobj ? 1 : 0);
            }

            switch (i.OpCode.StackBehaviourPop)
            {
                case StackBehaviour.Pop0:
                case StackBehaviour.PopAll:
                    return 0;
                case StackBehaviour.Pop1:
                case StackBehaviour.Popi:
                case StackBehaviour.Popref:
                    return 1;
                case StackBehaviour.Popref_popi_popi:
                case StackBehaviour.Popref_popi_popi8:
                case StackBehaviour.Popref_popi_popr4:
                case StackBehaviour.Popref_popi_popr8:
                case StackBehaviour.Popref_popi_popref:
                    return 3;
                default:
                    return 2;
            }
        }
    }
}
