/*
 * Patient management view contract that also carries preferred settings and can set its initial
 * focus.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Settings;

namespace Evvovik.Presentation.PatientManagement.Contracts
{
    public interface IPatientManagementView : IView<IPatientManagementViewModel>, IPreferredSettings
    {
        void SetInitalFocus();
    }
}
