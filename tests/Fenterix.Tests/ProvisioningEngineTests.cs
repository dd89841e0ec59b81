using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.InfoProviders;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.UnProvisioningSteps;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Business.Provisioning.WizardEngine.Controller;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Business;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;
using ProvisioningJobRepository = VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob.ProvisioningJobRepository;

namespace Fenterix.Tests
{
    /// <summary>
    /// The provisioning job engine (AsyncJobManager) running a job's action steps one after another. Its notices go to
    /// the wizard's interface thread through a WPF dispatcher; where no WPF application runs, as here, they are dropped.
    /// And the wizard engine, under its controller, moving through a wizard's steps.
    /// </summary>
    public class ProvisioningEngineTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fenterix-engine-" + Guid.NewGuid().ToString("N"));

        public ProvisioningEngineTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// An unprovisioning job of two steps, the service discovery file written and the server job deleted from the
        /// provisioning job store (SQLite): a first step that fails ends the job, and the stored job stays; when both
        /// succeed the file is written and the job is gone from the store.
        /// </summary>
        [Fact]
        public async Task AJobRunsItsStepsInOrderAndStopsAtTheFirstFailedStep()
        {
            var store = new SQLiteDatabaseDescriptorBuilder().WithDataSource(Path.Combine(_folder, "jobs.db")).Build();
            new CompactDatabaseManagement().CreateDatabase(store, "SIDEXIS", out var scriptError);
            Assert.True(scriptError == string.Empty, scriptError);
            new ProvisioningConfigurationRepository(store).SaveCurrentDatabaseVersion(SidexisProductInformation.Sidexis430.DbVersion);
            var job = new ProvisioningJobDescriptor { Id = Guid.NewGuid(), PackageId = SidexisProductInformation.Sidexis4PackageId,
                VersionId = SidexisProductInformation.Sidexis430.VersionId, Package = "Fenterix",
                Version = "4.3.0.0", Tenant = "TEST", TargetType = TargetType.Server, Target = "server", JobStatus = JobStatus.SuccessfullyDone };
            var saved = ProvisioningAdministrator.Save(store, job);
            Assert.True(saved.Succeeded, string.Join(" ", saved.Hints.Select(hint => hint.Message)));
            Assert.Single(ProvisioningJobRepository.TryLoadServerItems(store, out _));

            // Without the wizard's interface thread no dispatcher is set, and the engine drops its notices.
            var notices = new List<string>();
            var info = new JobExecutionProcessInfoProvider(keys => notices.Add("job"), done => notices.Add("done"), step => notices.Add("start"), (step, done) => notices.Add("step"));
            // The job's steps as the wizard registers them, each created for the run's context (here the discovery file).
            var registrar = new ActionStepRegistrar<string>()
                .Register("discovery", "Service discovery file", new JobStepMessages(), _ => new WriteServiceDiscoveryFileStep(),
                    file => () => new WriteServiceDiscoveryFileRequest(file, "server", 4433))
                .Register("deleteJob", "Server job", new JobStepMessages(), _ => new DeleteServerJobDataStep(),
                    _ => () => new DeleteServerJobRequest(store, job.PackageId, job.VersionId, job.Id));
            Task<Response> RunJob(string discoveryFile) => AsyncJobManager.ExecuteJobAsync(
                registrar.ActionStepPrototypes.Select(new AsyncActionStepFactory<string>(discoveryFile).CreateAsyncActionStep).ToList(), info);

            var failed = await RunJob(Path.Combine(_folder, "missing", "servicediscovery.xml"));
            Assert.False(failed.Succeeded);
            Assert.Contains("Error on writing discovery file.", string.Join(" ", failed.Hints.Select(hint => hint.Message)));
            Assert.Single(ProvisioningJobRepository.TryLoadServerItems(store, out _));

            var discovery = Path.Combine(_folder, "servicediscovery.xml");
            Assert.True((await RunJob(discovery)).Succeeded);
            Assert.Contains("<port>4433</port>", File.ReadAllText(discovery));
            Assert.Null(ProvisioningJobRepository.TryLoadServerItems(store, out var loadError));
            Assert.True(loadError == string.Empty, loadError);
            Assert.Empty(notices);
        }

        private class PlainViewModel : IWizardStepViewModel
        {
            public IStateData GetStateData() => null;
            public void SetStateData(IStateData stateData) { }
            public void NotifyWhenWizardStepEntered(IUserResponse response) { }
            public void NotifyWhenTransitionStepStarting(JobStepUIDescriptor stepDescriptor) { }
            public void NotifyWhenTransitionStepDone(JobStepUIDescriptor stepDescriptor, IUserResponse response) { }
        }

        private class ExecutableViewModel : PlainViewModel, IAsyncExecutable
        {
            public Response Result { get; } = new Response { Succeeded = true };
            public Task<Response> ExecuteAsync() => Task.FromResult(Result);
        }

        /// <summary>
        /// The wizard's controller over the wizard engine; the steps follow the Initial step, which the engine starts
        /// after. Nothing is shown.
        /// </summary>
        private static WizardStepController CreateWizard(Func<WizardStepRegistrar<WizardStepExecutionContext<string>>, WizardStepRegistrar<WizardStepExecutionContext<string>>> registerSteps)
        {
            var registrar = registerSteps(new WizardStepRegistrar<WizardStepExecutionContext<string>>()
                .Register(WizardStepDescriptor.Initial.Key, WizardStepDescriptor.Initial.Name, _ => null, null, null, null));
            return new WizardStepController(controller => new WizardEngine<string>(LoggerService.GetInstance().GetLogger(typeof(ProvisioningEngineTests)), null,
                new WizardEngineConfiguration<WizardStepExecutionContext<string>>(registrar), null, "state", null, controller), null, _ => { }, _ => { });
        }

        /// <summary>
        /// A wizard of two steps run by hand: each step, reached as the first, the next or by its key, is entered with
        /// the view model it has just displayed.
        /// </summary>
        [Fact]
        public async Task AWizardStepIsEnteredWithTheViewModelItDisplays()
        {
            var entered = new List<IWizardStepViewModel>();
            Task<Response> Enter(WizardStepExecutionContext<string> context)
            {
                entered.Add(context.CurrentlyActiveWizardStepViewModel);
                return Task.FromResult(new Response { Succeeded = true });
            }
            var (first, second) = (new PlainViewModel(), new PlainViewModel());
            var wizard = CreateWizard(steps => steps
                .Register("first", "First", _ => first, _ => null, (context, _, __) => Enter(context), null)
                .Register("second", "Second", _ => second, _ => null, (context, _, __) => Enter(context), null));

            Assert.True((await wizard.ExecuteManual()).Succeeded);
            Assert.True((await wizard.ExecuteNextStep()).Succeeded);
            Assert.True((await wizard.ExecuteStep("first")).Succeeded);
            Assert.Equal(new IWizardStepViewModel[] { first, second, first }, entered);
        }

        /// <summary>
        /// An unattended run goes from step to step until one shows an executable view model, whose result ends the
        /// run, the first step's included; a step that fails ends it with its failure.
        /// </summary>
        [Fact]
        public async Task AnUnattendedRunEndsWithTheFirstExecutableViewModelOrTheFirstFailedStep()
        {
            WizardStepController Wizard(IWizardStepViewModel first, IWizardStepViewModel second, Response secondEntered) => CreateWizard(steps => steps
                .Register("first", "First", _ => first, _ => null, null, null)
                .Register("second", "Second", _ => second, _ => null, (context, _, __) => Task.FromResult(secondEntered), null));

            var executable = new ExecutableViewModel();
            Assert.Same(executable.Result, await Wizard(executable, new PlainViewModel(), new Response { Succeeded = true }).ExecuteUnattended());

            var failed = new Response { Succeeded = false };
            Assert.Same(failed, await Wizard(new PlainViewModel(), new ExecutableViewModel(), failed).ExecuteUnattended());
        }
    }
}
