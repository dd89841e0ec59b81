/*
 * Runs provisioning job steps on a background task and reports their progress through UI
 * callbacks. ExecuteJob queues DoExecuteJob, which announces the step keys, runs each action step
 * in order through DoExecuteActionStep, and stops at the first step whose response did not
 * succeed; ExecuteTransitionStep queues a single transition step in the same way. Each step gets
 * its request from AcquireRequest on the worker thread, and an exception caught there becomes an
 * error response. Every notification goes through DispatchToUi, which runs it on the WPF
 * dispatcher or drops it when there is no application or dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.JobEngine.InfoProviders;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine
{
    public abstract class JobManager
    {
        /// <summary>
        /// Returns as soon as the work is queued, so the caller learns the outcome only through the
        /// info provider's callbacks; infoProvider is not checked here and is used unchecked in
        /// DoExecuteJob.
        /// </summary>
        public static void ExecuteJob(IEnumerable<AsyncActionStep> asyncSteps, IJobExecutionProcessInfoProvider infoProvider)
        {
            Assertion.NotNull(asyncSteps, () => asyncSteps);

            ExecuteAsync(() => DoExecuteJob(asyncSteps, infoProvider));
        }

        private static void DoExecuteJob(IEnumerable<AsyncActionStep> asyncSteps, Object infoProvider)
        {
            var processInfoProvider = (IJobExecutionProcessInfoProvider) infoProvider;

            // Starting as succeeded means a job with no steps reports success to
            // NotifyWhenJobDone.
            var response = new Response {Succeeded = true};

            try
            {
                // The key sequence is a deferred query, so asyncSteps is enumerated again whenever
                // the callback reads it, possibly after the loop below has started.
                DispatchToUi(() =>
                                 {
                                     if (processInfoProvider.NotifyWhenJobStarting != null)
                                         processInfoProvider.NotifyWhenJobStarting(from step in asyncSteps select step.Descriptor.Key);
                                 }
                );

                foreach (var asyncStep in asyncSteps)
                {
                    var descriptor = asyncStep.Descriptor;
                    var step = asyncStep.Step;
                    var acquireRequest = asyncStep.AcquireRequest;

                    // The per-step callbacks are passed through, so each step reports its own
                    // start and result in addition to the job-level notifications.
                    var stepResponse = DoExecuteActionStep(descriptor, step, acquireRequest, processInfoProvider.NotifyWhenActionStepStarting, processInfoProvider.NotifyWhenActionStepDone);

                    // Only the Succeeded flag is copied, not the step's error details; for steps
                    // A, B, C where B fails, C never runs and the job response carries Succeeded
                    // false.
                    response.Succeeded = stepResponse.Succeeded;

                    if (!response.Succeeded) break;
                }
            }
            catch (Exception e) { response = Response.CreateErrorResponse(e, "Error on executing job."); }
            finally
            {
                // Sitting in finally, this runs whether the loop finished, broke early or threw,
                // so the listener always receives a job result.
                DispatchToUi(() =>
                                 {
                                     if (processInfoProvider.NotifyWhenJobDone != null)
                                         processInfoProvider.NotifyWhenJobDone(response);
                                 });    
            }
        }

        /// <summary>
        /// Gets its result from step.Execute, or builds an error response when an assertion, the
        /// request factory or Execute throws; the done callback fires in finally in every case.
        /// </summary>
        private static Response DoExecuteActionStep(Object descriptor, Object step, Func<IActionRequest> acquireRequest , Action<JobStepDescriptor> notifyWhenActionStepStarting, Action<JobStepDescriptor, Response> notifyWhenActionStepDone)
        {
            var descriptor2 = (JobStepDescriptor) descriptor;
            var step2 = (IActionStep) step;
            var acquireRequest2 = acquireRequest;
            var notifyWhenActionStepStarting2 = notifyWhenActionStepStarting;
            var notifyWhenActionStepDone2 = notifyWhenActionStepDone;

            // Stays null until the factory returns, which lets the catch attach the request to the
            // error response only when one exists.
            IActionRequest request = null;
            var response               = new Response();

            try
            {
                Assertion.NotNull(descriptor2, () => descriptor2);
                Assertion.NotNull(step2, () => step2);
                Assertion.NotNull(acquireRequest2, () => acquireRequest2);

                if (notifyWhenActionStepStarting2 != null)
                {
                    DispatchToUi(() =>
                        {
                            notifyWhenActionStepStarting2(descriptor2);
                        }
                    );
                }

                // The request is built on the worker thread, after the start notification has been
                // dispatched.
                request  = acquireRequest2();
                response = step2.Execute(request);
            }
            catch (Exception e) { response = request != null ? Response.CreateErrorResponse(e, request, "Error on executing action step.") : Response.CreateErrorResponse(e, "Error on executing action step."); }
            finally
            {
                if (notifyWhenActionStepDone2 != null)
                {
                    DispatchToUi(() =>
                        {
                            notifyWhenActionStepDone2(descriptor2, response);
                        }
                    );
                }
            }

            // Callers read only Succeeded from this value to decide whether to continue.
            return response;
        }

        /// <summary>
        /// Unlike ExecuteJob, the callbacks come from the step object itself rather than from a
        /// separate info provider.
        /// </summary>
        public static void ExecuteTransitionStep(AsyncTransitionStep asyncStep)
        {
            var asyncStep2 = asyncStep;

            Assertion.NotNull(asyncStep2, () => asyncStep2);

            ExecuteAsync(() =>
                             {
                                 DoExecuteTransitionStep(asyncStep2.Descriptor, asyncStep2.Step, asyncStep2.AcquireRequest, asyncStep2.NotifyWhenStarting, asyncStep2.NotifyWhenDone);
                             }
            );
        }

        private static void DoExecuteTransitionStep(Object                                                           descriptor, 
                                                    Object                                                           step, 
                                                    Func<ITransitionRequest>                                         acquireRequest, 
                                                    Action<JobStepDescriptor>                                        notifyWhenStarting,
                                                    Action<JobStepDescriptor, IResponse<TransitionResponseData>>     notifyWhenDone)
        {
            var descriptor2       = (JobStepDescriptor)   descriptor;
            var step2             = (ITransitionStep)     step;
            var acquireRequest2   = acquireRequest;
            var notifyWhenStarting2 = notifyWhenStarting;
            var notifyWhenDone2     = notifyWhenDone;

            Assertion.NotNull(descriptor2, () => descriptor2);
            Assertion.NotNull(step2, () => step2);
            Assertion.NotNull(acquireRequest2, () => acquireRequest2);

            ITransitionRequest request               = null;
            // Left null so the done callback receives whatever Execute returned or the error
            // response built in the catch.
            IResponse<TransitionResponseData> response = null;

            try
            {

                if (notifyWhenStarting2 != null)
                {
                    DispatchToUi(() =>
                    {
                        notifyWhenStarting2(descriptor2);
                    }
                    );
                }
                request = acquireRequest2();
                response = step2.Execute(request);
            }
            catch (Exception e) { response = request != null ? Response<TransitionResponseData>.CreateErrorResponse(e, request, "Error on executing transition step.") : Response<TransitionResponseData>.CreateErrorResponse(e, "Error on executing transition step."); }
            finally
            {
                if (notifyWhenDone2 != null)
                {
                    DispatchToUi(() =>
                    {
                        notifyWhenDone2(descriptor2, response);
                    }
                    );
                }
            }
        }

        /// <summary>
        /// Queues the action without returning its task, so nothing waits for completion.
        /// </summary>
        private static void ExecuteAsync(Action action)
        {
            var action2 = action;

            Assertion.NotNull(action2, () => action2);

            Task.Factory.StartNew(action2);
        }

        private static void DispatchToUi(Action action)
        {
            var action2 = action;

            Assertion.NotNull(action2, () => action2);
            
            // When no WPF application is running, notifications are skipped and the steps still
            // run.
            if (Application.Current == null) return;

            var dispatcher = Application.Current.Dispatcher;

            if (dispatcher == null) return;
            
            // On the UI thread the callback runs at once; from a worker thread BeginInvoke queues
            // it and the worker continues without waiting for it.
            if (dispatcher.CheckAccess()) action2();

            else dispatcher.BeginInvoke(action2, new object[0]);
        }
    }
}
