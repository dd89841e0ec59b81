using System;
using System.Collections.Generic;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.JobEngine.InfoProviders
{
    /// <summary>
    /// Underlying event information provider required by the provisioning engine 
    /// in order to process a provisioning job.
    /// A provisioning job basically consists of action steps which do not take and return any data, 
    /// it just processes its specific action which as example executes an installation.
    /// A provisioning transition step, consumed by the a provisioning start-page engine, is just the other way round. It prepares a page
    /// of a wizard, executes then all optional non-UI data provisioning steps.
    /// The initiating UI - which runs as external process on main frame - usually a WPF UI - 
    /// consumes a provisioning job and its transition steps,
    /// provides UI subframes for the UI steps and finally it the external UI process knows what to do next,
    /// indicated by its 'IsLast' -flag.
    /// Then it calls back into the engine which takes as input a response and prepares the next wizard page.
    /// In other words:
    /// A transition step ideally only deals with non-UI action steps as much as possible.
    /// UI can only be bound within the main wizard execution process. and could not be "outsourced" by a provisioning job ( which 
    /// is processed by the provisioning engine ) because neither
    /// UI resources are registered nor allowed to be explicitly created in this engine.
    /// </summary>
    public interface IJobExecutionProcessInfoProvider
    {
        /// <summary>
        /// Gets the notify when job executing within the composed provisioning engine has begun.
        /// Take note about internally possibly composed embedded provisioning engine instances, e.g. because data migration provisioning modes are used.
        /// </summary>
        /// <value>The notify when job starting.</value>
        Action<IEnumerable<string>> NotifyWhenJobStarting { get; }

        /// <summary>
        /// Gets the notify when job executing has terminated.
        /// </summary>
        /// <value>The notify when job done.</value>
        Action<Response> NotifyWhenJobDone { get; }

        /// <summary>
        /// This container let's the invoking UI provisioning process know, that start page provisioning has started / is proceeding
        /// 
        /// </summary>
        /// <value>The notify when action step starting.</value>
        Action<JobStepDescriptor> NotifyWhenActionStepStarting { get; }

        /// <summary>
        /// Gets the notify when action step is done.
        /// </summary>
        /// <value>The notify when action step done.</value>
        Action<JobStepDescriptor, Response> NotifyWhenActionStepDone { get; }
    }
}
