/*
 * Runs provisioning job steps in order on thread-pool threads and reports their progress to
 * callbacks through a shared UI dispatcher. A job run executes each action step, stops at the
 * first step whose response is not successful, and raises the job-done notification from a finally
 * block. Transition steps run one at a time with the same pattern of starting and done
 * notifications. Notifications are queued to the dispatcher when raised from another thread, run
 * inline on the dispatcher's own thread, and dropped when there is no dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.JobEngine.InfoProviders;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;
using System.Windows.Threading;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    public abstract class AsyncJobManager
    {
        /// <summary>
        /// When null, the getter falls back to the current WPF application's dispatcher, so a
        /// dispatcher set explicitly takes precedence.
        /// </summary>
        private static Dispatcher _uiDispatcher;

        /// <summary>
        /// Gets or sets the shared dispatcher of the UI.
        /// </summary>
        public static Dispatcher UiDispatcher
        {
            get { return _uiDispatcher ?? ApplicationDispatcher(); }
            set { _uiDispatcher = value; }
        }

        /// <summary>
        /// No application runs where WPF's framework assembly is not loaded, so its application type is looked up
        /// only where it is (Mono has none).
        /// </summary>
        private static Dispatcher ApplicationDispatcher() =>
            AppDomain.CurrentDomain.GetAssemblies().Any(assembly => assembly.GetName().Name == "PresentationFramework") ? CurrentApplicationDispatcher() : null;

        /// <summary>
        /// Yields null when the process has no WPF application object.
        /// </summary>
        private static Dispatcher CurrentApplicationDispatcher() => System.Windows.Application.Current?.Dispatcher;

        public static async Task<Response> ExecuteJobAsync(
            IEnumerable<AsyncActionStep> asyncSteps,
            IJobExecutionProcessInfoProvider infoProvider)
        {
            Assertion.NotNull(asyncSteps, () => asyncSteps);

            return await DoExecuteJobAsync(asyncSteps, infoProvider).ConfigureAwait(false);
        }

        private static async Task<Response> DoExecuteJobAsync(IEnumerable<AsyncActionStep> asyncSteps, IJobExecutionProcessInfoProvider infoProvider)
        {
            // Starts as succeeded, so an empty step sequence returns success without running any
            // step.
            Response response = new Response { Succeeded = true };

            try
            {
                try
                {
                    // The keys are passed as a deferred query, so the callback and the loop below
                    // each enumerate asyncSteps separately.
                    DispatchToUi(() => infoProvider.NotifyWhenJobStarting?.Invoke(asyncSteps.Select(step => step.Descriptor.Key)));

                    foreach (AsyncActionStep step in asyncSteps)
                    {
                        AsyncActionStep currentStep = step;
                        // Each step runs on the thread pool and is awaited before the next one
                        // starts. DoExecuteActionStep turns its own exceptions into error
                        // responses, so a failing step arrives here as a response rather than as a
                        // throw.
                        Response stepResponse = await Task.Run(() => DoExecuteActionStep(currentStep.Descriptor, currentStep.Step, currentStep.AcquireRequest, infoProvider.NotifyWhenActionStepStarting, infoProvider.NotifyWhenActionStepDone));

                        response.Succeeded = stepResponse.Succeeded;

                        if (!response.Succeeded)
                        {
                            // The failed step's response, with its error details, replaces the job
                            // response. The return still passes through finally, so
                            // NotifyWhenJobDone receives this response.
                            response = stepResponse;
                            return response;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached only for exceptions raised outside a step's own handling, such as
                    // during enumeration of asyncSteps or when a step is null.
                    response = Response.CreateErrorResponse(ex, "Error on executing job.");
                }
            }
            finally
            {
                DispatchToUi(() => infoProvider.NotifyWhenJobDone?.Invoke(response));
            }

            return response;
        }

        /// <summary>
        /// Runs synchronously on whichever thread calls it. Any exception, including a failed
        /// assertion, becomes an error response, and the done callback gets whatever response
        /// exists at that point.
        /// </summary>
        private static Response DoExecuteActionStep(JobStepDescriptor descriptor, IActionStep step, Func<IActionRequest> acquireRequest, Action<JobStepDescriptor> notifyWhenActionStepStarting, Action<JobStepDescriptor, Response> notifyWhenActionStepDone)
        {            
            IActionRequest request = null;
            Response response = new Response();

            try
            {
                Assertion.NotNull(descriptor, () => descriptor);
                Assertion.NotNull(step, () => step);
                Assertion.NotNull(acquireRequest, () => acquireRequest);

                if (notifyWhenActionStepStarting != null)
                {
                    DispatchToUi(() => notifyWhenActionStepStarting(descriptor));
                }

                request = acquireRequest();

                response = step.Execute(request);
            }
            catch (Exception ex)
            {
                // The request goes into the error response only if acquireRequest had already
                // returned a non-null request before the exception.
                response = request != null ? Response.CreateErrorResponse(ex, request, "Error on executing action step.") : Response.CreateErrorResponse(ex, "Error on executing action step.");
            }
            finally
            {
                if (notifyWhenActionStepDone != null)
                {
                    DispatchToUi(() => notifyWhenActionStepDone(descriptor, response));
                }
            }

            return response;
        }

        public static async Task<IResponse<TransitionResponseData>> ExecuteTransitionStepAsync(AsyncTransitionStep asyncStep)
        {
            Assertion.NotNull(asyncStep, () => asyncStep);

            // There is no ConfigureAwait(false) here, so the continuation resumes on the caller's
            // synchronization context.
            return await DoExecuteTransitionStep(asyncStep.Descriptor, asyncStep.Step, asyncStep.AcquireRequest, asyncStep.NotifyWhenStarting, asyncStep.NotifyWhenDone);
        }

        private static async Task<IResponse<TransitionResponseData>> DoExecuteTransitionStep(
            JobStepDescriptor descriptor,
            ITransitionStep step,
            Func<ITransitionRequest> acquireRequest,
            Action<JobStepDescriptor> notifyWhenStarting,
            Action<JobStepDescriptor, IResponse<TransitionResponseData>> notifyWhenDone)
        {
            // These assertions sit outside the try, so a null argument faults the returned task
            // instead of producing an error response, and no notifications are raised.
            Assertion.NotNull(descriptor, () => descriptor);
            Assertion.NotNull(step, () => step);
            Assertion.NotNull(acquireRequest, () => acquireRequest);

            ITransitionRequest request = null;
            IResponse<TransitionResponseData> response = null;

            try
            {
                if (notifyWhenStarting != null)
                {
                    DispatchToUi(() => notifyWhenStarting(descriptor));
                }

                request = acquireRequest();

                // Only step.Execute moves to the thread pool. acquireRequest and the starting
                // notification run on the caller's thread.
                response = await Task.Run(() => step.Execute(request));
            }
            catch (Exception ex)
            {
                response = request != null ? Response<TransitionResponseData>.CreateErrorResponse(ex, request, "Error on executing transition step.") : Response<TransitionResponseData>.CreateErrorResponse(ex, "Error on executing transition step.");
            }
            finally
            {
                if (notifyWhenDone != null)
                {
                    DispatchToUi(() => notifyWhenDone(descriptor, response));
                }
            }

            return response;
        }

        private static void ExecuteAsync(Action action)
        {
            Assertion.NotNull(action, () => action);

            Task.Factory.StartNew(action);
        }

        private static void DispatchToUi(Action action)
        {
            Assertion.NotNull(action, () => action);

            Dispatcher dispatcher = UiDispatcher;

            if (dispatcher == null)
            {
                return;
            }
            
            // From another thread the action is queued with BeginInvoke, so the calling step does
            // not wait for UI handlers to finish.
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(action);
                return;
            }

            action();
        }
    }
}
