using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvovik.Business.Import.Contracts;
using Evvovik.ImportModule;
using Evvovik.Sidexis.Business.Common.Contracts.CommandLine;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Client;
using Microsoft.Practices.Unity;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Common.Registration;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The client program's start without WPF: its command line handler with the commands that the modules register
    /// (the import module's "*" through its own interpreter; the patient management's "/p" as its module registers it).
    /// </summary>
    public class ClientProgramTests
    {
        private readonly FenterixEventAggregator _eventAggregator = new FenterixEventAggregator();
        private readonly List<string> _messages = new List<string>();
        private readonly CommandLineHandler _handler;

        public ClientProgramTests()
        {
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Subscribe(message => _messages.AddRange(message.Messages), FenterixThreadOption.PublisherThread, true);
            _handler = new CommandLineHandler(LoggerService.GetInstance(), _eventAggregator);
        }

        private void RegisterImportModule(IFileImportList fileImportList, IImportWorker importWorker) =>
            _handler.RegisterCommand("*", new CommandLineInterpreter(fileImportList, importWorker, LoggerService.GetInstance(), _eventAggregator).Execute);

        private static string CreateFolderWithFiles(params string[] names)
        {
            var folder = Path.Combine(Path.GetTempPath(), "client-cmdline-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var name in names)
            {
                File.WriteAllText(Path.Combine(folder, name), name);
            }

            return folder;
        }

        [Fact]
        public void TheClientRunsAPatientIdOnTheCommandLineAfterThePatientManagementRegisteredIt()
        {
            var container = new FenterixContainer(new UnityContainer());
            container.Fluent(c => c.RegisterSingletonInstance(LoggerService.GetInstance()).SetRole<ILoggerService>());
            container.Fluent(c => c.RegisterSingletonInstance(_eventAggregator).SetRole<IFenterixEventAggregator>());
            // The configuration's registrations begin with WPF's application, which Mono lacks: the handler is registered
            // as the configuration registers it (ClientContainerTests reads that registration).
            container.Fluent(c => c.RegisterType<CommandLineHandler>().SetRole<ICommandLineHandler>().SetRole<CommandLineHandler>().Singleton());
            var configuration = new ClientConfiguration(RestRole.Standalone, new[] { "/p", "42" });
            // As the patient management module registers "/p" while it initializes.
            var openedPatients = new List<int>();
            container.Resolve<ICommandLineHandler>().RegisterCommand("/p", parts => openedPatients.Add(int.Parse(parts.First())));

            configuration.InitializeModules(container);

            Assert.Equal(new[] { 42 }, openedPatients);
            Assert.Empty(_messages);
        }

        [Fact]
        public void FilesOnTheCommandLineGoToTheImportList()
        {
            var folder = CreateFolderWithFiles("a.png", "b.png");
            var importList = new RecordingImportList();
            RegisterImportModule(importList, null);

            _handler.Execute(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") });

            Assert.Equal(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") }, importList.Files);
        }

        [Fact]
        public void WrapAndGoFilesWithTheirSwitchAreImportedAtOnce()
        {
            var folder = CreateFolderWithFiles("a.png", "b.png");
            var importList = new RecordingImportList();
            var importWorker = new RecordingImportWorker();
            RegisterImportModule(importList, importWorker);

            _handler.Execute(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png"), "/d" });

            Assert.Equal(new[] { Path.Combine(folder, "a.png"), Path.Combine(folder, "b.png") }, importWorker.Files);
            Assert.True(importWorker.WrapAndGo);
            Assert.Empty(importList.Files);
        }

        [Fact]
        public void ThePatientIdTakesItsOneValueAndTheFilesAfterItGoToTheImport()
        {
            var folder = CreateFolderWithFiles("a.png");
            var importWorker = new RecordingImportWorker();
            RegisterImportModule(new RecordingImportList(), importWorker);
            var openedPatients = new List<string>();
            _handler.RegisterCommand("/p", parts => openedPatients.AddRange(parts));

            // The README's form: Sidexis4.exe /p <patientId> <files> /d
            _handler.Execute(new[] { "/p", "7", Path.Combine(folder, "a.png"), "/d" });

            Assert.Equal(new[] { "7" }, openedPatients);
            Assert.Equal(new[] { Path.Combine(folder, "a.png") }, importWorker.Files);
            Assert.True(importWorker.WrapAndGo);
            Assert.Empty(_messages);
        }

        [Fact]
        public void AnUnknownCommandOrFilesWithoutAnImportModuleAreRefused()
        {
            var openedPatients = new List<string>();
            _handler.RegisterCommand("/p", parts => openedPatients.AddRange(parts));

            _handler.Execute(new[] { "/x", "1", "/p", "7" });
            _handler.Execute(new[] { "a.png" });

            Assert.Equal(new[] { "7" }, openedPatients);
            Assert.Equal(new[] { "The command line parameter \"/x\" is not supported.", "The command line parameter \"a.png\" is not supported." }, _messages);
        }

        [Fact]
        public void AFailingCommandIsReportedAndTheNextStillRuns()
        {
            var openedPatients = new List<int>();
            _handler.RegisterCommand("/p", parts => openedPatients.Add(int.Parse(parts.First())));

            _handler.Execute(new[] { "/p", "abc", "/p", "5" });

            Assert.Equal(new[] { 5 }, openedPatients);
            Assert.Equal(new[] { "The command line parameter \"/p\" could not be executed." }, _messages);
        }

        private class RecordingImportList : IFileImportList
        {
            public List<string> Files { get; } = new List<string>();

            public bool CanDragDropToList { get; set; }

            public void AddItems(IEnumerable<IStreamProvider> streamProviders, bool? deleteOverride = null) =>
                Files.AddRange(streamProviders.Select(provider => provider.Filepath));
        }

        private class RecordingImportWorker : IImportWorker
        {
            public List<string> Files { get; } = new List<string>();

            public bool WrapAndGo { get; private set; }

            public void QueueForGatherAndStorage(IEnumerable<string> files, IPatientModel patientModel, bool deleteFilesAfterImport, bool wrapAndGoHack, Action<IImportResult> finishedCallback)
            {
                Files.AddRange(files);
                WrapAndGo = wrapAndGoHack;
            }

            public StoreMTokenMediaResult StoreMTokenMedia(MediaInfo mediaInfo, IPatientModel patientModel) => throw new NotSupportedException();
        }
    }
}
