/*
 * Launches the deployment executable from a configured directory, with no window and without
 * waiting on it. Update and check requests build their arguments through the parameter provider
 * and share one launch method. The trigger-specific checks reread the INI file in that same
 * directory and launch only when both the mode and the trigger match.
 */
using System.Diagnostics;
using System.IO;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Processes;

namespace XgNetDeployProvider
{
    public class XgNetDeployProvider
    {
        private const string XG_NET_DEPLOY_EXE_NAME = "XGNetDeploy.exe";

        /// <summary>
        /// This directory holds both the executable and its INI file.
        /// </summary>
        private readonly string _xgNetDeployPath;

        public XgNetDeployProvider(string xgNetDeployPath)
        {
            _xgNetDeployPath = xgNetDeployPath;
        }


        public Process StartXgNetDeploySilentNonBlocking(string param)
        {
            string errorMessage;

            var executablePath  = Path.Combine(_xgNetDeployPath, XG_NET_DEPLOY_EXE_NAME);
            var processStartUpd = ProcessHandler.StartProcessAndForget(executablePath, param, null, options: ProcessHandler.Options.CreateNoWindow, error: out errorMessage);

            // Any reported start error is handed to the helper, together with a factory for an
            // exception that names the executable path.
            if(!string.IsNullOrEmpty(errorMessage))
            {
                ExceptionHelper.ThrowExceptionIfNotNullOrWhitespace<System.Exception>(errorMessage,
                    () => new System.Exception($"Cannot start the Client Update '{executablePath}'. {errorMessage}"));
            }

            return processStartUpd;
        }


        public Process AcquireNonBlockingSilentUpdate(string targetName)
        {
            return StartXgNetDeploySilentNonBlocking(XgNetDeployParameterProvider.GetSilentImmediateAutoUpdateParamForTarget(targetName));
        }

        public void AcquireNonBlockingSilentUpdateCheck()
        {
            // The returned process is discarded, so callers cannot track this check.
            StartXgNetDeploySilentNonBlocking(XgNetDeployParameterProvider.GetSilentUpdateCheckParam());
        }

        /// <summary>
        /// Returns true only when a check was actually launched.
        /// </summary>
        public bool AcquireNonBlockingSilentUpdateCheckIfSidexisStartTriggerConfigured()
        {
            if(IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger.OnSidexisStart))
            {
                AcquireNonBlockingSilentUpdateCheck();
                return true;
            }

            return false;
        }

        public bool AcquireNonBlockingSilentUpdateCheckIfSidexisEndTriggerConfigured()
        {
            if(IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger.OnSidexisEnd))
            {
                AcquireNonBlockingSilentUpdateCheck();
                return true;
            }

            return false;
        }

        public bool IsSilentUpdateCheckRequiredFor(XgNetDeployStartTrigger startTrigger)
        {
            // The INI file is loaded on every call, so edits to it take effect without restarting.
            var xgNetDeployStartConfig = XgNetDeployConfigProvider.ProvideXgNetDeployConfig(_xgNetDeployPath);

            // For example, with Mode missing (falling back to notify) and Trigger set to
            // OnSidexisEnd, only the end-trigger method launches a check. NoAutomaticUpdates
            // blocks both trigger methods.
            var startModeIsConfigured  = xgNetDeployStartConfig.StartMode == XgNetDeployStartMode.NotifyWhenUpdatesAreAvailable;
            var shouldStart            = xgNetDeployStartConfig.StartTrigger == startTrigger;

            return startModeIsConfigured && shouldStart;
        }
    }
}
