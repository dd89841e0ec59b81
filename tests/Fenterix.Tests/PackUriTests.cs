using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Tools.Extensions.Modularity;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// Each resource that the library's code loads by pack URI (/&lt;Assembly&gt;;component/&lt;path&gt;, or its
    /// pack://application:,,, form) is a resource of the library, Fenterix.g.resources: a URI of the library as written,
    /// one of another assembly as FenterixModuleBase.InLibrary turns it where the code hands it there (a module's
    /// dictionary). WPF does not load under Mono, so the URIs are read
    /// from the library with Cecil.
    /// </summary>
    public class PackUriTests
    {
        private const string Component = ";component/";

        [Fact]
        public void EachPackUriOfTheCodeNamesAResourceOfTheLibrary()
        {
            var resources = ModuleResourceDictionaryTests.LibraryResources();

            // InLibrary's URIs need the pack scheme.
            ModuleResourceDictionaryTests.RegisterPackScheme();

            var library = ModuleDefinition.ReadModule(typeof(FenterixModuleBase).Assembly.Location);
            var methods = library.GetTypes().SelectMany(type => type.Methods).Where(method => method.HasBody).ToList();
            var read = new HashSet<string>(methods.SelectMany(method => method.Body.Instructions)
                .Where(i => i.OpCode == OpCodes.Ldfld || i.OpCode == OpCodes.Ldsfld || i.OpCode == OpCodes.Ldflda).Select(i => Name((FieldReference)i.Operand)));

            var uris = 0;
            var missing = new List<string>();
            foreach (var method in methods)
            {
                if (method.Name == nameof(FenterixModuleBase.InLibrary))
                    continue; // The mapping itself.

                foreach (var at in method.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldstr && ((string)i.Operand).Contains(Component)))
                {
                    var uri = (string)at.Operand;
                    var consumer = Consumer(at);
                    if ((consumer.OpCode == OpCodes.Stfld || consumer.OpCode == OpCodes.Stsfld) && !read.Contains(Name((FieldReference)consumer.Operand)))
                        continue; // Set and never read: nothing loads it.

                    var inLibrary = IsModuleDictionary(method, consumer);
                    foreach (var completed in uri.EndsWith("/") ? Completions(uri, method, methods) : new[] { uri })
                    {
                        uris++;
                        var loaded = inLibrary ? FenterixModuleBase.InLibrary(new Uri(completed)).OriginalString : completed;
                        var relative = loaded.StartsWith("pack://application:,,,") ? loaded.Substring(22) : loaded;
                        var assembly = relative.Substring(0, relative.IndexOf(Component, StringComparison.Ordinal)).TrimStart('/');
                        var name = relative.Substring(relative.IndexOf(Component, StringComparison.Ordinal) + Component.Length).ToLowerInvariant().Replace(".xaml", ".baml");

                        // An empty assembly is the code's own (CustomCursors names typeof(CustomCursors).Assembly): the library.
                        if (assembly != "Fenterix" && assembly != "" || !resources.Contains(name))
                            missing.Add($"{method.DeclaringType.FullName}.{method.Name}: {loaded}");
                    }
                }
            }

            // The rules above dropped none that the code loads (some 170 of them).
            Assert.True(uris > 150, uris.ToString());
            Assert.True(missing.Count == 0, string.Join(Environment.NewLine, missing));
        }

        /// <summary>
        /// What takes the string: past a UriKind and the Uri constructor.
        /// </summary>
        private static Instruction Consumer(Instruction at)
        {
            var next = at.Next;
            while (next.OpCode.Code >= Code.Ldc_I4_M1 && next.OpCode.Code <= Code.Ldc_I4 || next.OpCode == OpCodes.Newobj && ((MethodReference)next.Operand).DeclaringType.FullName == "System.Uri")
                next = next.Next;
            return next;
        }

        /// <summary>
        /// A module's ModuleResourceDictionaryUri returns it, or the field that it is stored in, which FenterixModuleBase
        /// merges through InLibrary.
        /// </summary>
        private static bool IsModuleDictionary(MethodDefinition method, Instruction consumer)
        {
            var getter = method.DeclaringType.Methods.FirstOrDefault(m => m.Name == "get_" + nameof(FenterixModuleBase.ModuleResourceDictionaryUri) && m.HasBody);
            return getter != null && (getter == method
                || consumer.Operand is FieldReference field && getter.Body.Instructions.Any(i => i.Operand is FieldReference returned && Name(returned) == Name(field)));
        }

        /// <summary>
        /// A URI that the code completes (it ends in "/"): with each name of its method, else with each name that the
        /// method's callers hand it, and the extension that the method appends.
        /// </summary>
        private static IEnumerable<string> Completions(string uri, MethodDefinition method, List<MethodDefinition> methods)
        {
            var extension = Names(method).FirstOrDefault(c => c.StartsWith(".")) ?? "";
            var names = Names(method).Where(IsName).ToList();
            if (names.Count == 0)
                names = methods.Where(m => m.Body.Instructions.Any(i => i.Operand is MethodReference called && called.FullName == method.FullName))
                    .SelectMany(Names).Where(IsName).ToList();
            return names.Count > 0 ? names.Select(n => uri + n + extension) : new[] { uri + "?" };
        }

        private static IEnumerable<string> Names(MethodDefinition method) => method.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldstr).Select(i => (string)i.Operand);

        private static bool IsName(string constant) => Regex.IsMatch(constant, @"^\w[\w./-]*$") && !constant.Contains(Component);

        private static string Name(FieldReference field) => field.DeclaringType.GetElementType().FullName + "::" + field.Name;
    }
}
