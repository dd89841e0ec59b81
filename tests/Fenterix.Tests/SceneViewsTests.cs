using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Contracts.Extensions;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The frame views of VelnoLin.Presentation.Scenes3D.ViewportScenes (raster image, slice, curved slice, thick slice, panorama). WPF does not
    /// load under Mono: their code is read with Cecil, VelnoLin.Presentation.Scenes3D's dictionary as XML.
    /// </summary>
    public class SceneViewsTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// The view of each frame template of VelnoLin.Presentation.Scenes3D's dictionary takes its data (the image and LUT, the volume's loader,
        /// the focus point, zoom, display settings (brightness, contrast, gamma, inversion, pseudo colours), interaction, annotations and filters, and the
        /// frame's camera, which the scene renders with) from a property (path) of that type of
        /// the view model that the frame template factory picks the template for, through its style or the template,
        /// and shows a menu over the view model's ContextMenuConfig, which the synchronizing behaviour refreshes.
        /// </summary>
        [Fact]
        public void EachFrameViewIsBoundToItsViewModelsDataAndMenu()
        {
            var library = ExaminationViewsTests.Library;
            var dictionary = LightDeskViewsTests.Load("src/VelnoLin/Presentation/Scenes3D/Themes/Generic.xaml");
            var styles = dictionary.Elements(XName.Get("Style", Presentation)).ToList();
            var select = library.GetType("VelnoLin.Presentation.Scenes3D.Tools.MediaFrameTemplateFactory").Methods.Single(m => m.Name == "SelectTemplate").Body.Instructions;
            var viewModels = select.Where(i => i.OpCode == OpCodes.Isinst && i.Next.OpCode == OpCodes.Ldnull).ToDictionary(
                i => (string)select.SkipWhile(c => c != i).Select(c => c.Operand).OfType<MethodReference>().First(m => m.DeclaringType.Name == "ThemeKeys")
                    .Resolve().Body.Instructions.Single(c => c.OpCode == OpCodes.Ldstr).Operand, i => (TypeReference)i.Operand);
            var data = new[] { "RasterImage", "LUT", "VolumeLoader", "FocusPoint", "Zoom", "Brightness", "Contrast", "Gamma", "ApplyInversion", "ApplyPseudoColors", "Interaction",
                "Annotations", "Filters", "Camera" };

            var item = library.GetType("VelnoLin.Presentation.Common.Contracts.ContextMenu.ContextMenuItem");
            var missing = new List<string>();
            foreach (var template in dictionary.Elements(XName.Get("DataTemplate", Presentation)).Where(t => t.HasElements))
            {
                var viewModel = viewModels[Regex.Match((string)template.Attribute(Xaml + "Key"), @"ResourceId=(\w+)\}").Groups[1].Value];
                var view = template.Elements().Single();
                var viewType = library.GetType(view.Name.NamespaceName.Substring("clr-namespace:".Length) + "." + view.Name.LocalName);
                // The style that the view names or the one of its type, and the styles that it is based on; the view's own values come last.
                var chain = new List<XElement>();
                var style = styles.SingleOrDefault(s => (string)view.Attribute("Style") == $"{{StaticResource {(string)s.Attribute(Xaml + "Key")}}}")
                    ?? styles.SingleOrDefault(s => ((string)s.Attribute("TargetType")).EndsWith(":" + view.Name.LocalName + "}"));
                for (; style != null; style = styles.SingleOrDefault(s => (string)style.Attribute("BasedOn") == $"{{StaticResource {(string)s.Attribute(Xaml + "Key")}}}"))
                    chain.Insert(0, style);
                var setters = chain.SelectMany(s => s.Elements(XName.Get("Setter", Presentation))).ToList();
                var values = setters.Select(s => ((string)s.Attribute("Property"), (string)s.Attribute("Value"))).Concat(view.Attributes().Select(a => (a.Name.LocalName, a.Value)))
                    .GroupBy(v => v.Item1).ToDictionary(g => g.Key, g => g.Last().Item2);

                // A public property each (the panorama view hides FocusPoint behind a private one of a narrower type).
                foreach (var property in data.Select(name => ClientContainerTests.BaseTypes(viewType).SelectMany(t => t.Properties)
                             .FirstOrDefault(p => p.Name == name && p.GetMethod.IsPublic)).Where(p => p != null))
                {
                    var path = LightDeskViewsTests.Path(values.TryGetValue(property.Name, out var value) ? value : null);
                    if (path?.Split('.').Aggregate(viewModel, (t, name) => t == null ? null : PropertyType(t, name))?.FullName != property.PropertyType.FullName)
                        missing.Add($"{viewType.Name}.{property.Name} is not bound to a {property.PropertyType.Name} of {viewModel.Name} ({path ?? "no binding"})");
                }

                var menu = setters.Where(s => (string)s.Attribute("Property") == "ContextMenu").Descendants(XName.Get("ContextMenu", Presentation)).LastOrDefault();
                var behavior = menu?.Descendants().SingleOrDefault(e => e.Name.LocalName == "SynchronizedItemsBehavior");
                var itemStyle = menu?.Element(XName.Get("ContextMenu.ItemContainerStyle", Presentation))?.Element(XName.Get("Style", Presentation));
                if (LightDeskViewsTests.Path((string)menu?.Attribute("ItemsSource")) != "ContextMenuConfig.Children" || LightDeskViewsTests.Property(viewModel, "ContextMenuConfig") == null
                    || LightDeskViewsTests.Path((string)behavior?.Attribute("FenterixContextMenuConfig")) != "ContextMenuConfig" || itemStyle == null)
                    missing.Add($"{viewType.Name} shows no menu over {viewModel.Name}.ContextMenuConfig");
                else
                    missing.AddRange(LightDeskViewsTests.Unbound(itemStyle, item).Select(p => $"{viewType.Name}'s menu item binds {p}, which ContextMenuItem lacks"));
            }

            Assert.True(missing.Count == 0, string.Join(System.Environment.NewLine, missing));
        }

        /// <summary>A property's type; that of a generic interface's (IViewModel&lt;TModel&gt;.Model) is the argument that the type's interfaces give.</summary>
        private static TypeReference PropertyType(TypeReference type, string name)
        {
            var propertyType = LightDeskViewsTests.Property(type, name)?.PropertyType;
            return propertyType is GenericParameter parameter
                ? Interfaces(type).OfType<GenericInstanceType>().First(i => i.ElementType.FullName == ((TypeReference)parameter.Owner).FullName).GenericArguments[parameter.Position]
                : propertyType;
        }

        private static IEnumerable<TypeReference> Interfaces(TypeReference type) =>
            type.Resolve()?.Interfaces.SelectMany(i => new[] { i }.Concat(Interfaces(i))) ?? Enumerable.Empty<TypeReference>();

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

        /// <summary>
        /// A measure, angle, reference, free line or text click on a raster or slice frame adds the tool's new model
        /// (WidgetAnnotationHelper through IAnnotationModelFactory) to the frame and takes the one widget adapter that the
        /// view's annotation adapter factory made for it: each of these views creates Scene2DAnnotationAdapterFactory over
        /// its scene, which registers, for each such model, a lambda that builds a widget adapter.
        /// </summary>
        [Fact]
        public void EachToolOfARasterOrSliceFrameFindsAWidgetAdapterForItsNewModel()
        {
            var library = ExaminationViewsTests.Library;
            var factory = library.GetType("VelnoLin.Presentation.Scenes3D.ViewportScenes.Scene2DAnnotationAdapterFactory");
            foreach (var view in new[] { "MediaFrameRasterImageView", "MediaFrameVolSliceView", "MediaFrameVolSliceCurvedView" })
            {
                var type = library.GetType("VelnoLin.Presentation.Scenes3D.ViewportScenes." + view);
                var field = (FieldDefinition)(type.Properties.Single(p => p.Name == "AnnotationQuatatoAdapterFactory").GetMethod.Body.Instructions
                    .Single(i => i.OpCode == OpCodes.Ldfld).Operand);
                Assert.Contains(type.Methods.Where(m => m.HasBody).SelectMany(m => m.Body.Instructions), i => i.OpCode == OpCodes.Newobj
                    && ((MethodReference)i.Operand).DeclaringType == factory && i.Next.OpCode == OpCodes.Stfld && i.Next.Operand == field);
            }
            Assert.Contains(ClientContainerTests.Calls(factory, m => m.Name == "CreateAdapterRegistrations"), i => true);

            // Each registration's model type with the adapters that its factory lambda (its first ldftn) builds.
            var registered = new List<(TypeReference Model, List<TypeDefinition> Adapters)>();
            MethodReference lambda = null;
            foreach (var i in factory.Methods.Single(m => m.Name == "CreateAdapterRegistrations").Body.Instructions)
            {
                if (i.OpCode == OpCodes.Ldftn)
                    lambda = lambda ?? (MethodReference)i.Operand;
                else if (i.Operand is GenericInstanceMethod create && create.Name == "Create")
                {
                    registered.Add((create.GenericArguments[0], lambda.Resolve().Body.Instructions.Where(c => c.OpCode == OpCodes.Newobj)
                        .Select(c => ((MethodReference)c.Operand).DeclaringType.Resolve()).ToList()));
                    lambda = null;
                }
            }

            var helper = library.GetType("VelnoLin.Presentation.Scenes3D.ViewportScenes.WidgetAnnotationHelper");
            var models = ClientContainerTests.Calls(helper, m => m.DeclaringType.Name == "IAnnotationModelFactory").Select(i => ((MethodReference)i.Operand).ReturnType.Resolve()).ToList();
            Assert.Contains(models, m => m.Name == "ILengthMeasurementModel");
            Assert.Contains(models, m => m.Name == "IFreeTextAnnotationModel");
            foreach (var model in models)
            {
                // The first registration that accepts the model builds its adapter (AnnotationAdapterFactory.Create).
                var adapters = registered.FirstOrDefault(r => r.Model.Resolve() == model || model.Interfaces.Any(n => n.Resolve() == r.Model.Resolve())).Adapters;
                Assert.True(adapters?.Any(), model.Name);
                Assert.All(adapters, adapter => Assert.Contains(ClientContainerTests.BaseTypes(adapter).SelectMany(t => t.Interfaces),
                    n => n.Name == "IWidgetAnnotationAdapter`1"));
                // WidgetAnnotationAdapter's constructor casts the scene model that the adapter builds to ISelectable.
                var sceneModels = adapters.SelectMany(a => a.Methods).Where(m => m.HasBody).SelectMany(m => m.Body.Instructions)
                    .Where(i => i.OpCode == OpCodes.Newobj && ((MethodReference)i.Operand).DeclaringType.Scope == library)
                    .Select(i => ((MethodReference)i.Operand).DeclaringType.Resolve())
                    .Where(t => ClientContainerTests.BaseTypes(t).SelectMany(b => b.Interfaces).Any(n => n.Name == "ISceneModelInteractive")).ToList();
                Assert.NotEmpty(sceneModels);
                Assert.All(sceneModels, sceneModel => Assert.Contains(ClientContainerTests.BaseTypes(sceneModel).SelectMany(t => t.Interfaces),
                    n => n.FullName == "Evvovik.Quatato.Visualization.SceneModelInterfaces.ISelectable"));
                // One that the scene's selection selects (a free line, a measurement) asks, when selected, that its annotation be.
                Assert.All(sceneModels.SelectMany(sceneModel => ClientContainerTests.Calls(sceneModel, m => m.Name == "add_SelectionChanged")),
                    subscribe => Assert.Contains(((MethodReference)subscribe.Previous.Previous.Operand).Resolve().Body.Instructions,
                        i => i.Operand is FieldReference f && f.Name == "SelectionRequest"));
            }
        }

        /// <summary>
        /// A length's label and its object browser row name the unit of each LogicalUnit that a frame sets: pixels
        /// (raster image of unknown pixel size), mm (known pixel size, volume), calibrated mm (after a reference line).
        /// </summary>
        [Fact]
        public void EachLengthUnitThatAFrameSetsHasItsText()
        {
            Assert.Equal("px", LogicalUnit.Pixel.ToDisplayText());
            Assert.Equal("mm", LogicalUnit.Micrometer.ToDisplayText());
            Assert.Equal("mm", LogicalUnit.MESO.ToDisplayText());
            Assert.Equal("mm (ref)", LogicalUnit.PhysicalUnit.ToDisplayText());
        }

        /// <summary>
        /// A length's label follows its frame's LengthUnit (a reference line's calibration): the length's model tells a
        /// change of its frame's LengthUnit as its own, and its 2D adapter applies the unit (UpdateUnit) when made and on
        /// each change of the model's LengthUnit. The model holds a WPF point and the adapter a scene: read with Cecil.
        /// </summary>
        [Fact]
        public void ALengthsLabelFollowsItsFramesLengthUnit()
        {
            var library = ExaminationViewsTests.Library;
            var subscribe = library.GetType("VelnoLin.Business.MediaManagement.Annotations.LengthMeasurementModelBase").Methods
                .Single(m => m.Name == "OnAnnotatedObjectChanged").Body.Instructions.Single(i => i.Operand is MethodReference m && m.Name == "add_PropertyChanged");
            var passOn = ((MethodReference)subscribe.Previous.Previous.Operand).Resolve().Body.Instructions;
            Assert.Contains(passOn, i => i.Operand is MethodReference m && m.Name == "RaisePropertyChanged" && i.Previous.Operand as string == "LengthUnit");

            var adapter = library.GetType("VelnoLin.Presentation.Scenes3D.Annotations.DistanceMeasurement2DSceneAdapter");
            var update = adapter.Methods.Single(m => m.Name == "UpdateUnit");
            var made = adapter.Methods.Single(m => m.IsConstructor && m.Parameters.Count == 3).Body.Instructions;
            var attach = made.Single(i => i.Operand is MethodReference m && m.Name == "Attach");
            Assert.Equal(update, ((MethodReference)attach.Previous.Previous.Operand).Resolve());
            Assert.Contains(made, i => i.Operand is MethodReference m && m.Name == "get_LengthUnit" && i.OpCode == OpCodes.Ldtoken);
            Assert.Contains(made, i => i.OpCode == OpCodes.Call && i.Operand is MethodReference m && m.Resolve() == update);
        }

        /// <summary>
        /// A reopened length shows its length: the model's Length is not stored, so the length's adapter, made over the
        /// measurement that it builds from the model's anchors, gives the model the measurement's length at once.
        /// </summary>
        [Fact]
        public void AReopenedLengthTakesItsLengthFromItsAnchors()
        {
            var adapter = ExaminationViewsTests.Library.GetType("VelnoLin.Presentation.Scenes3D.Annotations.DistanceMeasurement2DSceneAdapter");
            var made = ClientContainerTests.BaseTypes(adapter).Single(t => t.Name == "DistanceMeasurementAdapter").Methods.Single(m => m.IsConstructor).Body.Instructions;
            Assert.Contains(made, i => i.Operand is MethodReference m && m.Name == "set_Length" && m.DeclaringType.Name == "ILengthMeasurementModelBase"
                && i.Previous.Operand is MethodReference read && read.Name == "get_Length" && read.DeclaringType.Name == "DistanceMeasurement");
        }

        /// <summary>
        /// A point removed from a length's measurement is told with its ControlPointEventArgs (index and point): the
        /// length's adapter removes the model's anchor at the index that they carry.
        /// </summary>
        [Fact]
        public void ARemovedPointOfALengthIsToldWithItsIndex()
        {
            var library = ExaminationViewsTests.Library;
            var adapter = library.GetType("VelnoLin.Presentation.Scenes3D.Annotations.DistanceMeasurement2DSceneAdapter");
            var subscribe = ClientContainerTests.Calls(adapter, m => m.Name == "add_ControlPointRemovedEvent").Single();
            Assert.Contains(((MethodReference)subscribe.Previous.Previous.Operand).Resolve().Body.Instructions,
                i => i.OpCode == OpCodes.Castclass && ((TypeReference)i.Operand).Name == "ControlPointEventArgs");

            var measurement = library.GetType("Evvovik.Quatato.Domain.Measurement.DistanceMeasurement");
            var raised = ClientContainerTests.BaseTypes(measurement).SelectMany(t => t.Methods).Where(m => m.HasBody && !m.IsSpecialName)
                .Select(m => m.Body.Instructions.SkipWhile(i => !(i.Operand is FieldReference f && f.Name == "ControlPointRemovedEvent"))
                    .FirstOrDefault(i => i.Operand is MethodReference r && r.Name == "Invoke"))
                .Where(i => i != null).ToList();
            Assert.NotEmpty(raised);
            Assert.All(raised, invoke => Assert.Equal("ControlPointEventArgs", ((MethodReference)invoke.Previous.Operand).DeclaringType.Name));
        }

        /// <summary>
        /// A new free text note keeps the text that the user entered: VelnoLin.Presentation.Common.Text.TextInputProvider reports the input finished
        /// before it stores the new text, so the free text adapter's handler takes the text from the event's arguments.
        /// </summary>
        [Fact]
        public void AFreeTextNoteTakesTheEnteredTextFromTheFinishedInput()
        {
            var adapter = ExaminationViewsTests.Library.GetType("VelnoLin.Presentation.Scenes3D.Annotations.FreeTextAnnotation2DSceneAdapter");
            var register = ClientContainerTests.Calls(adapter, m => m.Name == "RegisterInputTextInteractionFinishedListener").Single();
            var handler = ((MethodReference)register.Previous.Previous.Operand).Resolve();
            var store = handler.Body.Instructions.Single(i => i.Operand is MethodReference m && m.Name == "set_UserText");
            var read = (MethodReference)store.Previous.Operand;
            Assert.Equal("InputTextInteractionFinishedEventArgs.get_NewText", read.DeclaringType.Name + "." + read.Name);
        }

        /// <summary>
        /// A free text note is placed where the click that starts its tool falls and its text is drawn: the scene model's
        /// StartInteraction (called in the pre-create context) gives an interactor that waits for the click in that context
        /// an action that sets the note's rectangle, and only then asks for the text; the note activates a label that the
        /// engine's text renderer draws. (Its renderer priority is checked with the others in QuatatoTests.)
        /// </summary>
        [Fact]
        public void AFreeTextNoteIsPlacedByTheClickThatStartsItAndDrawsItsText()
        {
            var note = ExaminationViewsTests.Library.GetType("Evvovik.Quatato.Visualization.SceneModelFreeText");
            var start = note.Methods.Single(m => m.Name == "StartInteraction").Body.Instructions;
            Assert.DoesNotContain(start, i => i.Operand is MethodReference m && m.Name == "RequestUserInput");
            var placer = start.Where(i => i.OpCode == OpCodes.Newobj).Select(i => ((MethodReference)i.Operand).DeclaringType.Resolve())
                .Single(t => ClientContainerTests.BaseTypes(t).Any(b => b.Name == "Interactor"));
            Assert.Contains(ClientContainerTests.Calls(placer, m => m.Name == "get_PreCreateObjectContext"), i => true);
            var click = ((MethodReference)start.Single(i => i.OpCode == OpCodes.Ldftn).Operand).Resolve().Body.Instructions
                .Where(i => i.Operand is MethodReference).Select(i => ((MethodReference)i.Operand).Resolve()).ToList();
            var place = click.FindIndex(m => m?.Body?.Instructions.Any(i => i.Operand is MethodReference r && r.Name == "set_Rectangle" && r.DeclaringType.Name == "FreeTextContext") == true);
            Assert.InRange(place, 0, click.FindIndex(m => m.Name == "RequestUserInput"));

            var activate = note.Methods.Single(m => m.Name == "OnActivate").Body.Instructions;
            Assert.Contains(activate, i => i.Operand is MethodReference m && m.Name == "Activate" && i.Previous.Operand is FieldReference f && f.FieldType.Name == "SceneModelAnchoredText");
        }
    }
}
