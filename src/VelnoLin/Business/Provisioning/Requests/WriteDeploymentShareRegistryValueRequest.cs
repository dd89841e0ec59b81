/*
 * Request for writing deployment share values to the registry: it holds a registry value and the
 * share it relates to, exposes them through IWriteDeploymentShareRegistryValues, and builds its
 * log text with that interface's formatter.
 */
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.Contracts;
using System;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class WriteDeploymentShareRegistryValueRequest : IActionRequest, IWriteDeploymentShareRegistryValues
    {
        private readonly string deploymentShareRegistryValue;
        private readonly string deploymentShare;

        /// <summary>
        /// Both strings are stored exactly as given, with no null or format checks, and cannot
        /// change after construction.
        /// </summary>
        public WriteDeploymentShareRegistryValueRequest(string deploymentShareRegistryValue, string deploymentShare)
        {

            this.deploymentShareRegistryValue = deploymentShareRegistryValue;
            this.deploymentShare = deploymentShare;
        }

        public string DeploymentShareRegistryValue
        {
            get { return deploymentShareRegistryValue; }
        }

        public string DeploymentShare
        {
            get { return deploymentShare; }
        }

        public string DeploymentSecureShareRegistryValue
        {
            get { throw new System.NotImplementedException("DeploymentSecureShareRegistryValue"); }
        }

        public string DeploymentSecureShare
        {
            get { throw new System.NotImplementedException("DeploymentSecureShare"); }
        }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IWriteDeploymentShareRegistryValues)this);
        }
    }
}
