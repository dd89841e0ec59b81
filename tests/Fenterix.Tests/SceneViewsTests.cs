using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The frame views of 088's viewport scenes (raster image, slice, curved slice, thick slice, panorama). WPF does not
    /// load under Mono: their code is read with Cecil.
    /// </summary>
    public class SceneViewsTests
    {
        /// <summary>
        /// Each view, and each class of the scenes that a view creates (its scene, visu manager, annotation factories),
        /// assigns every field of a class that its code reads: a frame's image, LUT, volume and annotations reach a scene
        /// and a visu manager that its view model made.
        /// </summary>
        [Fact]
        public void EachSceneViewAndWhatItCreatesAssignTheFieldsThatTheyRead()
        {
            var library = ExaminationViewsTests.Library;
            var views = library.GetTypes().Where(t => t.Namespace.StartsWith("VelnoLin.Presentation.Scenes3D.ViewportScenes")
                && ClientContainerTests.BaseTypes(t).Any(b => b.Name == "MediaFrameViewBase")).ToList();
            Assert.Contains(views, v => v.Name == "MediaFrameRasterImageView");
            Assert.Contains(views, v => v.Name == "MediaFrameVolSliceCurvedView");
            var made = views.SelectMany(v => ClientContainerTests.Calls(v, m => m.Name == ".ctor" && m.DeclaringType.Scope == library))
                .Select(i => ((MethodReference)i.Operand).DeclaringType.Resolve());
            var unset = views.Concat(made).SelectMany(ClientContainerTests.BaseTypes).Distinct().Where(t => t.Namespace.StartsWith("VelnoLin.Presentation.Scenes3D"))
                .SelectMany(type =>
                {
                    var code = type.NestedTypes.Concat(new[] { type }).SelectMany(t => t.Methods).Where(m => m.HasBody).SelectMany(m => m.Body.Instructions).ToList();
                    var stored = code.Where(i => i.OpCode == OpCodes.Stfld).Select(i => ((FieldReference)i.Operand).Resolve()).ToList();
                    return code.Where(i => i.OpCode == OpCodes.Ldfld).Select(i => ((FieldReference)i.Operand).Resolve())
                        .Where(f => f.DeclaringType == type && !f.FieldType.IsValueType && type.Events.All(e => e.Name != f.Name) && !stored.Contains(f))
                        .Select(f => type.Name + "." + f.Name);
                });
            Assert.Empty(unset.Distinct());
        }
    }
}
