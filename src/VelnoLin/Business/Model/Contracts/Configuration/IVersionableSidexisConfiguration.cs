/*
 * Extends the versionable configuration contract with one read-only flag, so implementers report
 * notification relevance without callers being able to set it.
 */
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using System.ServiceModel;


namespace VelnoLin.Business.Model.Contracts.Configuration
{
    public interface IVersionableSidexisConfiguration : IVersionableConfiguration
    {
        bool IsRelevantForNotification { get; }
    }
}
