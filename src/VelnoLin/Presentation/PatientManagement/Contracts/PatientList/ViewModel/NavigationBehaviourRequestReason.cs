namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    /// <summary>
    /// Why the patient list asks how to navigate after a refresh.
    /// </summary>
    public enum NavigationBehaviourRequestReason
    {
        User,
        PatientList,
        PatientSelectedInMainViewChanged,
        SortInfoChanged,
        SortColumnChanged,
        SortDirectionChanged
    }
}
