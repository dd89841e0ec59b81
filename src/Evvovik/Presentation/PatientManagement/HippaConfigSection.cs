/*
 * Configuration sections identified by a fixed number, here only 17.
 */
namespace Evvovik.Presentation.PatientManagement
{
    internal enum HippaConfigSection
    {
        UiWorkspaceSelect_Patient = 17,
    }
}
