/*
 * Maps the provisioning wizard's final state to the process exit code.
 */
namespace VelnoLin.Business.Provisioning.Extensions;

using System;

using Infrastructure.Core.Processes;

[JetBrains.Annotations.PublicAPI]
public static class ProvisioningStateExtensions
{
    public static ProcessExitCode ToProcessExitCode(this ProvisioningWizardState wizardState)
    {
        // A run not yet done counts as an error and a run done with errors as a warning, so only a
        // successful run yields Ok. Any other value, such as an undefined integer cast to the
        // enum, throws ArgumentOutOfRangeException carrying that value.
        switch (wizardState)
        {
            case ProvisioningWizardState.ProvisioningNotDoneYet:
                return ProcessExitCode.Error;

            case ProvisioningWizardState.ProvisioningDoneWithErrors:
                return ProcessExitCode.Warning;

            case ProvisioningWizardState.ProvisioningWasDoneSuccessfully:
                return ProcessExitCode.Ok;

            default:
                throw new ArgumentOutOfRangeException(nameof(wizardState), wizardState, null);
        }
    }
}
