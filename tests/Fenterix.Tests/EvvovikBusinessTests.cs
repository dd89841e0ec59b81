using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Evvovik.Business.Slida.SidexisExecutionLogic;
using Evvovik.Galdedor.SlidaCore.FileHandling;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;
using Evvovik.Sidexis.SlidaCore.TokenProcessors;
using Evvovik.Sidexis.SlidaCore.TokenProducers;
using Evvovik.Sidexis.SlidaCore.Tokens;
using Evvovik.Sidexis.SlidaCore.TokenValidation;
using Evvovik.Business.MediaRelocation.Server;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Utils;
using Evvovik.Business.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;
using VelnoLin;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Microsoft.Practices.Unity;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The Evvovik business modules and their shared business code, through the classes as the modules register them.
    /// </summary>
    [Collection("SQLite data layer")]
    public class EvvovikBusinessTests
    {
        /// <summary>
        /// The server's "mediaMigration" service, as the relocation server module creates it, on the SQLite database:
        /// once the files of an outsourced tree are back, the whole tree loses its outsourcing marks.
        /// </summary>
        [Fact]
        public void TheMigrationServiceMarksAnOutsourcedMediaTreeAsBackOnTheShare()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var now = new DateTime(2023, 5, 6, 7, 8, 9);
            var descriptor = new MediaBaseDescriptorDto
            {
                LogicalName = "XRay2D.Outsourced", Category = MediaCategory.RasterImage, ClassicTakeType = "IO"
            };
            MediaBaseDto Outsourced(Guid root, Guid? parent) => new MediaBaseDto
            {
                Guid = parent == null ? root : Guid.NewGuid(), RootNode = root, Parent = parent, Descriptor = descriptor, CreationTimeStamp = now,
                InsertionTimeStamp = now, OutsourcedDate = now, OutsourcingType = "XG", OutsourcingVolume = "sdx3",
                OutsourcedFile = "img01.dat", OutsourcedLocation = @"E:\SIDEXIS_DATA"
            };
            var rootGuid = Guid.NewGuid();
            var root = Outsourced(rootGuid, null);
            var child = Outsourced(rootGuid, rootGuid);
            using (var session = sessionFactory.GetNewSession())
            using (var transaction = session.BeginTransaction())
            {
                session.Save(descriptor);
                session.Save(root);
                session.Save(child);
                transaction.Commit();
            }

            var service = new OutsourcedMediaMigrationDataService(sessionFactory, System.IO.Path.GetTempPath(), LoggerService.GetInstance());
            service.Migrate(rootGuid);

            using (var session = sessionFactory.GetNewSession())
            {
                var tree = session.QueryOver<MediaBaseDto>().Where(m => m.RootNode == rootGuid).List();
                Assert.Equal(2, tree.Count);
                Assert.All(tree, m => Assert.Equal(new[] { "-", "-", "-", "-" },
                    new[] { m.OutsourcingType, m.OutsourcingVolume, m.OutsourcedFile, m.OutsourcedLocation }));
                Assert.All(tree, m => Assert.Null(m.OutsourcedDate));
            }
            Assert.Throws<FenterixReadException>(() => service.Migrate(Guid.NewGuid()));
            Assert.Throws<FenterixInvalidArgumentException>(() => service.Migrate(Guid.Empty));
        }

        /// <summary>
        /// The interactive import's gather runner: files added after a cancel, while the cancelled gather still runs, are
        /// gathered with a token that is not cancelled.
        /// </summary>
        [Fact]
        public void FilesAddedAfterACancelAreGatheredWithALiveToken()
        {
            var runner = new CancelableSignallingTaskRunner(new FenterixEventAggregator(), LoggerService.GetInstance());
            var release = new ManualResetEventSlim();
            var gathered = new ManualResetEventSlim();
            var cancelled = true;
            runner.AddAndExecute(_ => { release.Wait(); return null; });
            runner.CancelAll();
            runner.AddAndExecute(token => { cancelled = ((CancellationToken)token).IsCancellationRequested; gathered.Set(); return null; });
            release.Set();

            Assert.True(gathered.Wait(5000));
            Assert.False(cancelled);
        }

        /// <summary>
        /// The client's workflow as the 3G application registers its steps, moved by the Enter and Back keys: from home to
        /// the patient selection, through the registration of the selected patient to the acquisition (a patient without
        /// media) or to the media selection, and back; the main workflow phase follows.
        /// </summary>
        [Fact]
        public void EnterAndBackMoveThroughTheWorkflowStepsAndThePhaseFollows()
        {
            var layer = new PatientLayer();
            var newPatient = layer.Create("Nora", null);
            var knownPatient = layer.Create("Karl", new DateTime(2023, 2, 1));
            var screens = new Screens();
            var registration = new PatientRegistrationManager(layer.PatientManager, layer.Locker, new StandardPatientClosable(), layer.Events);
            IWorkflowStep[] steps = null;
            var manager = new WorkflowManager(() => steps, new WorkflowTests.InlineDispatcher());
            steps = new IWorkflowStep[]
            {
                new HomeWorkflowStep(() => screens), new PatientSelectionWorkflowStep(() => screens),
                new PatientRegistrationWorkflowStep(registration, layer.PatientManager), new MediaSelectionWorkflowStep(() => screens, layer.PatientManager),
                new DeviceSelectionWorkflowStep(() => screens), new OutputOverviewWorkflowStep(() => screens)
            };
            var phases = new MainWorkflowPhaseModel(manager);
            var keys = new KeyWorkflow(manager);

            manager.PerformWorkflowStep<HomeWorkflowStep>();
            Assert.Equal(MainWorkflowPhases.HOME_PHASE, phases.ActiveMainWorkflowPhase);
            Assert.True(keys.Next());
            Assert.False(keys.Next());
            screens.SelectedPatient = newPatient;
            Assert.True(keys.Next());
            Assert.Equal(newPatient.Guid, layer.PatientManager.CurrentPatientModel.Guid);
            Assert.IsType<DeviceSelectionWorkflowStep>(manager.ActiveWorkflowStep);
            Assert.Equal(MainWorkflowPhases.EXPOSURE_PHASE, phases.ActiveMainWorkflowPhase);
            Assert.True(keys.Back());
            screens.SelectedPatient = knownPatient;
            Assert.True(keys.Next());
            Assert.Equal(knownPatient.Guid, registration.RegisteredPatient.Guid);
            Assert.Equal(MainWorkflowPhases.PATIENTS_PHASE, phases.ActiveMainWorkflowPhase);
            Assert.True(keys.Back());
            Assert.True(keys.Back());
            Assert.False(keys.Back());
            Assert.Equal(new[] { "Home", "PatientSelection", "DeviceSelection", "PatientSelection", "MediaSelection", "PatientSelection", "Home" }, screens.Shown);
        }

        /// <summary>
        /// The phase bar's view model over the main workflow phase model, as the client's module builds them, lists the
        /// phases and marks the one that the workflow's active step belongs to.
        /// </summary>
        [Fact]
        public void ThePhaseBarMarksThePhaseOfTheActiveStep()
        {
            var screens = new Screens();
            var manager = new WorkflowManager(() => new IWorkflowStep[] { new HomeWorkflowStep(() => screens), new PatientSelectionWorkflowStep(() => screens) }, new WorkflowTests.InlineDispatcher());
            var phaseBar = new PhaseBarViewModel(new WorkflowTests.InlineDispatcher()) { Model = new MainWorkflowPhaseModel(manager) };

            manager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
            Assert.Equal(MainWorkflowPhases.PATIENTS_PHASE, phaseBar.Phases.Single(item => item.IsActive).Phase);
            manager.PerformWorkflowStep<HomeWorkflowStep>();
            Assert.Equal(MainWorkflowPhases.HOME_PHASE, phaseBar.Phases.Single(item => item.IsActive).Phase);
        }

        /// <summary>
        /// SLIDA input: the practice software's S token in the station's mailbox file is parsed, validated and processed
        /// through the program's own token processing over the patient manager (SQLite): its patient is created with the
        /// token's external card id and registered; a second S token finds the same patient.
        /// </summary>
        [Fact]
        public void AStartTokenInTheMailboxFileCreatesItsPatientAndRegistersIt()
        {
            var layer = new PatientLayer();
            var screens = new Screens();
            var registration = new PatientRegistrationManager(layer.PatientManager, layer.Locker, new StandardPatientClosable(), layer.Events);
            IWorkflowStep[] steps = null;
            var manager = new WorkflowManager(() => steps, new WorkflowTests.InlineDispatcher());
            steps = new IWorkflowStep[] { new PatientRegistrationWorkflowStep(registration, layer.PatientManager), new PatientSelectionWorkflowStep(() => screens) };
            var encoding = Encoding.GetEncoding(1252);
            var lastName = "Sl" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var mailbox = Path.Combine(Path.GetTempPath(), "slida-" + Guid.NewGuid().ToString("N"), "slida.dat");
            Directory.CreateDirectory(Path.GetDirectoryName(mailbox));
            var written = DateTime.Now;
            byte[] Start(string station) => SlidaLine(encoding, "S", lastName, "Ida", "03.04.1985", "P-4711", station,
                written.ToString("dd.MM.yyyy"), written.ToString("HH:mm:ss"), "PVS", "SIDEXIS");
            File.WriteAllBytes(mailbox, Start("WS01").Concat(Start("WS02")).ToArray());
            var repository = new NHibernateDataRepository(DataLayerSqliteTests.Database.Value.SessionFactory, LoggerService.GetInstance());
            var media = new TokenProcessingMedia(new MediaQueryDataService(repository), null, null, null, null, null);
            var context = new TokenProcessingContext
            {
                Configuration = new SlidaProcessingConfiguration(new SlidaConfiguration { MailboxFile = mailbox }),
                Logger = new TokenProcessingLogger(LoggerService.GetInstance()),
                Patient = new TokenProcessingPatient(layer.PatientManager, new MediaQueryDataService(repository), media, () => null),
                Media = media,
                Workflow = new TokenProcessingWorkflow(manager, null, null, null, null),
                Order = new TokenProcessingOrder(null, null, null, null, manager),
                SlidaEncoding = encoding
            };

            List<Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers.TokenEntry> entries;
            using (var mailboxFile = new BinaryFileOverwriter(mailbox, encoding, 1))
            {
                var parser = new BinaryTokenParser(encoding, true, mailboxFile.ReadByteLines(), "ws01");
                entries = parser.Parse();
                mailboxFile.OverWriteByteLines(parser.StationIrrelevantTokenEntries.Select(entry => entry.Data).ToList());
            }
            Assert.True(BinaryTokenValidator.IsValid(entries.Single().Token).IsValid);
            var processor = new STokenProcessor(context);
            var result = processor.Process(new[] { (SToken)entries.Single().Token }).Single();

            Assert.True(result.Success, result.Message);
            var patient = layer.PatientManager.GetPatients(new PatientInfo("Ida", lastName, new DateTime(1985, 4, 3), "P-4711", null), true).Single();
            Assert.Equal(("P-4711", true), (patient.ExternalPatientId, patient.IsCardIdExternal));
            Assert.Equal(patient.Guid, registration.RegisteredPatient.Guid);
            Assert.Equal(new[] { "PatientSelection" }, screens.Shown);
            Assert.Equal(Start("WS02"), File.ReadAllBytes(mailbox));

            Assert.True(processor.Process(new[] { (SToken)entries.Single().Token }).Single().Success);
            Assert.Single(layer.PatientManager.GetPatients(new PatientInfo("Ida", lastName, new DateTime(1985, 4, 3), "P-4711", null), true));
        }

        /// <summary>
        /// SLIDA N tokens (new patients from the practice software) through the program's token router, whose N processor
        /// takes the patient data service, user manager and notification sender from the container: each token's patient
        /// is inserted with its external card id and sex, and the other stations are told of the new patients.
        /// </summary>
        [Fact]
        public void NewPatientTokensInsertTheirPatients()
        {
            var layer = new PatientLayer();
            var encoding = Encoding.GetEncoding(1252);
            var lastName = "Sn" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var cardId = "N-" + lastName.Substring(2, 8);
            var container = new FenterixContainer(new UnityContainer());
            container.Fluent(c => c.RegisterSingletonInstance(LoggerService.GetInstance()).SetRole<ILoggerService>());
            container.Fluent(c => c.RegisterSingletonInstance(new LegacyPatientDataService(layer.Repository, layer.NotificationManager, layer.SendingManager,
                LoggerService.GetInstance(), layer.Events)).SetRole<IPatientDataService>());
            container.Fluent(c => c.RegisterSingletonInstance(layer.UserManager).SetRole<IUserManager>());
            var stations = new Stations();
            container.Fluent(c => c.RegisterSingletonInstance(stations).SetRole<INotificationSender>());
            var tokens = new BinaryTokenParser(encoding, true, new List<byte[]>
            {
                SlidaLine(encoding, "N", lastName, "Nina", "01.02.1990", cardId, "W", "", "PVS", "SIDEXIS"),
                SlidaLine(encoding, "N", lastName, "Otto", "03.04.1991", "", "M", "", "PVS", "SIDEXIS")
            }, "ws01").Parse().Select(entry => entry.Token);
            var context = new TokenProcessingContext
            {
                Configuration = new SlidaProcessingConfiguration(new SlidaConfiguration { MailboxFile = Path.Combine(Path.GetTempPath(), "slida.dat") }),
                Logger = new TokenProcessingLogger(LoggerService.GetInstance()),
                Patient = new TokenProcessingPatient(layer.PatientManager, null, null, () => null),
                Media = new TokenProcessingMedia(null, null, null, null, null, null),
                Workflow = new TokenProcessingWorkflow(null, null, null, null, null),
                Order = new TokenProcessingOrder(null, null, null, null, null),
                SlidaEncoding = encoding
            };

            var results = new SlidaTokenProcessor(context, container).Process(tokens).ToList();

            Assert.All(results, result => Assert.True(result.Success, result.Message));
            var nina = layer.PatientManager.GetPatients(new PatientInfo("Nina", lastName, new DateTime(1990, 2, 1), cardId, null), true).Single();
            Assert.Equal((cardId, true, Sex.Female), (nina.ExternalPatientId, nina.IsCardIdExternal, nina.Gender));
            var otto = layer.PatientManager.GetPatients(new PatientInfo("Otto", lastName, new DateTime(1991, 4, 3), null, null), true).Single();
            Assert.Equal(new[] { nina.Guid, otto.Guid }, ((PatientBulkSaveNotification)stations.Sent.Single()).NewPatientGuids.OrderBy(guid => guid == otto.Guid));
        }

        /// <summary>
        /// The other stations, as the notification client tells them.
        /// </summary>
        private sealed class Stations : INotificationSender
        {
            public readonly List<object> Sent = new List<object>();

            public void Inform(object notification) => Sent.Add(notification);
        }

        /// <summary>
        /// One SLIDA token as the practice software writes it: the line's length (two bytes), the type and each field,
        /// each closed by a zero byte, and a line break.
        /// </summary>
        private static byte[] SlidaLine(Encoding encoding, string type, params string[] fields)
        {
            var body = new List<byte>(encoding.GetBytes(type)) { 0 };
            foreach (var field in fields)
            {
                body.AddRange(encoding.GetBytes(field));
                body.Add(0);
            }
            body.AddRange(encoding.GetBytes(Environment.NewLine));
            body.InsertRange(0, BitConverter.GetBytes((ushort)(body.Count + 2)));
            return body.ToArray();
        }

        /// <summary>
        /// The screens that the workflow steps show, as the presentation modules hand them in.
        /// </summary>
        private sealed class Screens : IHomeWorkflowStepContext, IPatientSelectionWorkflowStepContext, IMediaSelectionWorkflowStepContext,
            IDeviceSelectionWorkflowStepContext, IOutputOverviewWorkflowStepContext
        {
            public readonly List<string> Shown = new List<string>();
            public IPatientModel SelectedPatient { get; set; }
            public IUserModel AttendingDoctorModel { get; set; }
            public string SearchText { get; set; }
            public IEnumerable<IMediaSummaryContainer> SelectedMedia => null;
            public bool CanShowHomeScreen => true;
            public bool CanShowMediaSelection => true;
            public bool CanShowOutputOverview => true;

            public void ShowHomeScreen(Guid? orderToSelect = null) => Shown.Add("Home");
            public void ShowPatientSelection() => Shown.Add("PatientSelection");
            public void ShowMediaSelection() => Shown.Add("MediaSelection");
            public bool CanShowDeviceSelection(DeviceSelectionPayload payload) => true;
            public void ShowDeviceSelection(DeviceSelectionPayload payload) => Shown.Add("DeviceSelection");
            public void ShowOutputOverview() => Shown.Add("OutputOverview");
            public void EndOutput() { }
        }

    }
}
