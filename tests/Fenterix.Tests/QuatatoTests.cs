using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Tasks;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Visualization;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace Fenterix.Tests
{
    public class QuatatoTests
    {
        [Fact]
        public void TasksOnTheBelowNormalSchedulerRunAtOnceOnBackgroundThreadsOfThatPriority()
        {
            // Two tasks that wait for each other only finish if the scheduler runs them side by side.
            using (var bothStarted = new CountdownEvent(2))
            {
                Task<ThreadPriority> Start() => Task.Factory.StartNew(() =>
                {
                    bothStarted.Signal();
                    bothStarted.Wait();
                    Assert.True(Thread.CurrentThread.IsBackground);
                    return Thread.CurrentThread.Priority;
                }, CancellationToken.None, TaskCreationOptions.DenyChildAttach, CustomTaskSchedulers.BelowNormalPriorityScheduler);

                var first = Start();
                var second = Start();

                Assert.True(Task.WaitAll(new Task[] { first, second }, 60000));
                Assert.Equal(ThreadPriority.BelowNormal, first.Result);
                Assert.Equal(ThreadPriority.BelowNormal, second.Result);
            }
        }

        [Fact]
        public void BoneRenderingColoursOnlyGrayValuesFromTheBoneValueUpAndInvalidatesTheTransferFunction()
        {
            var settings = new VolumeRenderingVisSettings(new VolumeDataProperties { MaxGrayValue = 4096, BoneGrayValue = 1024 });

            settings.SetBoneRendering();

            var lut = settings.LutProviderColor.Lut;
            Assert.Equal(256, lut.Length);
            Assert.Equal(0u, lut[32] >> 24);   // soft tissue (gray 512): transparent
            Assert.True(lut[128] >> 24 > 0);   // bone (gray 2048): visible
            Assert.True(lut[255] >> 24 > 250); // brightest bone: nearly opaque
            Assert.Null(settings.LutProviderGradients);
            Assert.True(settings.IsTransferFunctionInvalidated);
        }

        /// <summary>
        /// A scene model takes its renderers' and interactors' priorities from the engine's two maps when it activates:
        /// those of a typeof's type, or, by GetType(), of each concrete class (and each SceneModelLines made) that runs the lookup.
        /// Priorities' static constructor fills the maps; it names scene models with WPF fields, which Mono cannot load, so both
        /// sides are read from the library.
        /// </summary>
        [Fact]
        public void EverySceneModelTypeThatTheEngineLooksUpHasItsPriority()
        {
            var library = ModuleDefinition.ReadModule(typeof(Priorities).Assembly.Location);
            var methods = library.Types.SelectMany(t => t.Methods).Where(m => m.HasBody).ToList();
            bool IsMap(Instruction i) => i.Operand is MethodReference m && m.DeclaringType.FullName == typeof(Priorities).FullName;
            var lookedUp = new List<string>();
            foreach (var method in methods)
            {
                foreach (var lookup in method.Body.Instructions.Where(i => IsMap(i) && (i.Next.OpCode == OpCodes.Ldtoken || (i.Next.Next.Operand as MethodReference)?.Name == nameof(GetType))))
                {
                    var types = lookup.Next.OpCode == OpCodes.Ldtoken ? new[] { (TypeReference)lookup.Next.Operand }
                        : library.Types.Where(t => !t.IsAbstract && !t.HasGenericParameters && ClientContainerTests.BaseTypes(t).Any(b => b.FullName == method.DeclaringType.FullName)).Cast<TypeReference>()
                            .Concat(methods.SelectMany(m => m.Body.Instructions).Where(i => i.OpCode == OpCodes.Newobj)
                                .Select(i => ((MethodReference)i.Operand).DeclaringType).OfType<GenericInstanceType>().Where(t => t.ElementType.FullName == method.DeclaringType.FullName));
                    lookedUp.AddRange(types.Select(t => $"{((MethodReference)lookup.Operand).Name} {t.FullName}"));
                }
            }

            // What a map holds: the types given to it before its GenerateDictionary.
            var given = new List<string>();
            var filled = new List<string>();
            string map = null;
            foreach (var i in library.GetType(typeof(Priorities).FullName).Methods.Single(m => m.IsConstructor && m.IsStatic).Body.Instructions)
            {
                if (IsMap(i))
                    map = ((MethodReference)i.Operand).Name;
                else if (i.OpCode == OpCodes.Ldtoken)
                    given.Add($"{map} {((TypeReference)i.Operand).FullName}");
                else if ((i.Operand as MethodReference)?.Name == nameof(PriorityMap.GenerateDictionary))
                    filled.AddRange(given.Where(g => g.StartsWith(map + " ")));
            }

            Assert.NotEmpty(lookedUp);
            Assert.Empty(lookedUp.Distinct().Except(filled));
        }
    }
}
