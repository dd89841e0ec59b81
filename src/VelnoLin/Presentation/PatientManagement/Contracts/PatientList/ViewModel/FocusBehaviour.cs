namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    /// <summary>
    /// Which part of the patient list view takes the focus after a refresh.
    /// </summary>
    public enum FocusBehaviour
    {
        None,
        Ignore,
        AutoFocus,
        FocusList,
        FocusSearch,
        Parent,
        FocusOnList,
        FocusOnSearchbox,
        FocusOnParentContainer
    }
}
