using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Business.PatientManagement.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The patient screen's card and open buttons (Evvovik.Presentation.PatientManagement), the patient model's own save (VelnoLin.Business.PatientManagement) and the import's patient selection
    /// (Evvovik.ImportModule): the patient model runs on the SQLite database of <see cref="DataLayerSqliteTests"/>; the views, and the import's
    /// classes that Mono cannot load, are read as XML and with Cecil, as <see cref="ExaminationViewsTests"/> reads them.
    /// </summary>
    [Collection("SQLite data layer")]
    public class PatientCardAndImportSelectionTests
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly ModuleDefinition Library = ExaminationViewsTests.Library;
        private readonly PatientLayer _layer = new PatientLayer();

        /// <summary>A name changed on the patient model is stored by the model's own save.</summary>
        [Fact]
        public void APatientModelSavesItsChangedValuesOverItsStoredRecord()
        {
            var patient = _layer.Create("Saved", null);
            var lastName = patient.LastName + "-Berg";
            patient.LastName = lastName;

            ((IPatientModelInternal)patient).Save();

            Assert.Equal(lastName, _layer.PatientManager.TryGetPatient(patient.Guid, false).LastName);
        }

        /// <summary>
        /// The import's selection screen's doctor box (a view model that Mono cannot load: its commands hold WPF brushes) sets
        /// the doctor's key that the list filters by, as the patient screen's box does.
        /// </summary>
        [Fact]
        public void TheDoctorBoxOfTheImportsPatientSelectionFiltersTheListByTheDoctor()
        {
            var screen = LightDeskViewsTests.Load("src/Evvovik/ImportModule/PatientAssignment/PatientSelectionScreen.xaml");
            var box = screen.Descendants().Single(e => e.Name.LocalName == "PatientSearchControl");
            var doctor = BoundProperty(Library.GetType("Evvovik.ImportModule.PatientAssignment.PatientSelectionViewModel"), (string)box.Attribute("SelectedDoctor"));

            Assert.Contains(doctor?.SetMethod?.Body?.Instructions ?? Enumerable.Empty<Instruction>(),
                i => (i.Operand as MethodReference)?.FullName == "System.Void VelnoLin.Presentation.PatientManagement.Contracts.IPatientListModel::set_AttendingDoctorId(System.Int64)");
        }

        /// <summary>
        /// The internal workflow (which Mono cannot load: it holds the WPF selection screen) handles the chosen patient and
        /// the cancelled selection on a background thread: it registers the patient there and hands what touches the
        /// selection screen to the UI thread's dispatcher.
        /// </summary>
        [Fact]
        public void TheImportsWorkflowRegistersTheChosenPatientAndTouchesTheSelectionScreenOnTheUIThread()
        {
            var handler = Library.GetType("Evvovik.ImportModule.InternalWorkflow.InternalWorkflowHandler");
            var calls = new List<MethodReference>();
            var seen = new HashSet<MethodDefinition>();
            void Walk(MethodDefinition method)
            {
                if (!seen.Add(method) || !method.HasBody)
                    return;
                foreach (var called in method.Body.Instructions.Where(i => i.OpCode.FlowControl == FlowControl.Call).Select(i => (MethodReference)i.Operand))
                {
                    calls.Add(called);
                    if (called.DeclaringType.FullName == handler.FullName)
                        Walk(called.Resolve());
                }
            }

            Walk(handler.Methods.Single(m => m.Name == "ProceedWithSelectedPatient"));
            Assert.Contains(calls, c => c.Name == "RegisterPatient" && c.DeclaringType.Name == "IPatientRegistrationManager");
            Walk(handler.Methods.Single(m => m.Name == "OnPatientSelectionCancelled"));
            Assert.Empty(calls.Where(c => c.DeclaringType.Name == "PatientSelectionScreen").Select(c => c.FullName));
            Assert.Contains(calls, c => c.Name == "Invoke" && c.DeclaringType.Name == "IUIDispatcherContext");
        }

        /// <summary>
        /// The patient screen shows its card over the card's view model, which binds the card's values, and offers the
        /// screen's two open commands on buttons.
        /// </summary>
        [Fact]
        public void ThePatientScreenShowsTheCardOfItsCardViewModelAndOffersItsOpenCommands()
        {
            var screen = LightDeskViewsTests.Load("src/Evvovik/Presentation/PatientManagement/PatientManagementView.xaml");
            var screenViewModel = Library.GetType("Evvovik.Presentation.PatientManagement.PatientManagementViewModel");
            Assert.Empty(new[] { "OpenMediaSelectionPhaseCommand", "OpenAcquisitionPhaseCommand" }.Except(screen.Descendants(XName.Get("Button", Presentation))
                .Select(b => Regex.Match((string)b.Attribute("Command") ?? "", @"^\{Binding (\w+)\}$").Groups[1].Value)));

            var card = screen.Descendants().Single(e => (string)e.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml")) == "Front");
            Assert.Equal("Evvovik.Presentation.PatientManagement.Contracts.IPatientCardViewModel", BoundProperty(screenViewModel, (string)card.Attribute("DataContext"))?.PropertyType.FullName);

            var cardBound = ExaminationViewsTests.Bound(LightDeskViewsTests.Load("src/Evvovik/Presentation/PatientManagement/PatientCardView.xaml"));
            var cardViewModel = Library.GetType("Evvovik.Presentation.PatientManagement.PatientCardViewModel");
            Assert.Empty(new[] { "LastName", "FirstName", "DisplayId", "Birthday", "Birthplace", "InsuranceNumber", "AttendingDoctor", "EntryDate", "LatestMediaDate",
                "PatientImage", "LatestPreviewImages", "RestoreLastSessionPreviewImage", "LastSessionName", "LastSessionDate", "RestoreLastSessionVisibility" }.Except(cardBound));
            Assert.Empty(cardBound.Where(p => ExaminationViewsTests.Property(cardViewModel, p) == null && ExaminationViewsTests.Property(Library.GetType("Evvovik.Presentation.PatientManagement.AccordionItemViewModel"), p) == null));
        }

        /// <summary>
        /// The patient screen offers its model's delete of the selected patient on a button (the model's command, which
        /// nothing bound before: a patient could not be deleted from the screen).
        /// </summary>
        [Fact]
        public void ThePatientScreenOffersItsModelsDelete()
        {
            var screen = LightDeskViewsTests.Load("src/Evvovik/Presentation/PatientManagement/PatientManagementView.xaml");
            var screenViewModel = Library.GetType("Evvovik.Presentation.PatientManagement.PatientManagementViewModel");
            var commands = screen.Descendants(XName.Get("Button", Presentation)).Select(b => BoundProperty(screenViewModel, (string)b.Attribute("Command")))
                .Where(p => p != null).Select(p => p.DeclaringType.Name + "." + p.Name);
            Assert.Contains("IPatientManagementModel.DeletePatientCommand", commands);
        }

        /// <summary>
        /// The patient screen's New and Edit run the commands of the model that the layout manager hands the screen once its
        /// view holds the view model (the model whose editing the screen shows): the list's view model, which passes them on
        /// from its model, tells them anew when it gets another model.
        /// </summary>
        [Fact]
        public void ThePatientScreensNewAndEditRunTheCommandsOfTheModelThatTheScreenIsHanded()
        {
            var screen = LightDeskViewsTests.Load("src/Evvovik/Presentation/PatientManagement/PatientManagementView.xaml");
            var commands = screen.Descendants(XName.Get("Button", Presentation)).Select(b => LightDeskViewsTests.Path((string)b.Attribute("Command")))
                .Where(p => p != null && p.StartsWith("PatientListViewModel.")).Select(p => p.Substring("PatientListViewModel.".Length)).ToList();
            Assert.Equal(new[] { "NewCommand", "EditCommand" }, commands);

            var list = Library.GetType("Evvovik.Presentation.PatientManagement.PatientListSelectionViewModel").Resolve();
            var told = list.Properties.Single(p => p.Name == "Model").SetMethod.Body.Instructions.Where(i => i.OpCode == OpCodes.Ldtoken)
                .Select(i => (i.Operand as MethodReference)?.Name);
            Assert.Empty(commands.Select(c => "get_" + c).Except(told));
        }

        /// <summary>
        /// Moving media to another patient shows its dialog under the input lock: the dialog's header, the page of each of its
        /// steps (the patients' search and list, the chosen patient and the images that move, the result), Next and Cancel.
        /// </summary>
        [Fact]
        public void TheMoveMediaDialogShowsEachStepWithItsNextAndCancelButtons()
        {
            const string Namespace = "Evvovik.Presentation.PatientManagement.";
            var style = LightDeskViewsTests.Load("src/Evvovik/Presentation/PatientManagement/Themes/Generic.xaml").Elements()
                .Single(e => ExaminationViewsTests.TypeNamed(e, "TargetType") == Namespace + "MoveMediaView");
            var templates = style.Descendants(XName.Get("DataTemplate", Presentation)).Where(t => t.Attribute("DataType") != null).ToDictionary(ExaminationViewsTests.DataType);

            Assert.Equal(new[] { "MoveMediaMediaSelectionStepViewModel", "MoveMediaViewModel", "PatientListSelectionViewModel", "ResultStepViewModel" }.Select(n => Namespace + n),
                templates.Keys.OrderBy(k => k));
            Assert.Empty(templates.SelectMany(t => LightDeskViewsTests.Unbound(t.Value, Library.GetType(t.Key))));
            Assert.Empty(new[] { "Header", "Step", "NextStepLabel", "NextStepCommand", "CancelCommand" }.Except(ExaminationViewsTests.Bound(templates[Namespace + "MoveMediaViewModel"])));
        }

        /// <summary>
        /// Closing the move dialog selects again the patient selected before it, looked up by its key among the
        /// list's rows: a row of a page not loaded yet has no patient, and the lookup passes it by (the row's patient is
        /// checked for null before its key is read) instead of throwing before the dialog closes and the input lock ends.
        /// The view model holds WPF images, which Mono cannot load: its code is read with Cecil.
        /// </summary>
        [Fact]
        public void ClosingTheMoveDialogPassesByTheRowsNotLoadedYet()
        {
            var lookup = Library.GetType("Evvovik.Presentation.PatientManagement.MoveMediaViewModel").Methods.Single(m => m.Name.StartsWith("<HandleClose>")).Body.Instructions;
            var row = lookup.First(i => (i.Operand as MethodReference)?.Name == "get_PatientModel");
            Assert.Equal(OpCodes.Ldarg_1, row.Previous.OpCode);
            var checks = new List<Instruction>();
            for (var i = row.Next; (i.Operand as MethodReference)?.Name != "get_Key"; i = i.Next)
                checks.Add(i);
            Assert.Contains(checks, i => i.OpCode.FlowControl == FlowControl.Cond_Branch);
        }

        /// <summary>The property that a plain binding ({Binding A.B}) ends at, from the type of its data context.</summary>
        private static PropertyDefinition BoundProperty(TypeReference type, string binding)
        {
            PropertyDefinition property = null;
            foreach (var name in Regex.Match(binding ?? "", @"^\{Binding ([\w.]+)\}$").Groups[1].Value.Split('.'))
                type = (property = ExaminationViewsTests.Property(type, name))?.PropertyType;
            return property;
        }
    }
}
