namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    /// <summary>
    /// Where the patient list scrolls to after a refresh.
    /// </summary>
    public enum ScrollBehaviour
    {
        /// <summary>
        /// Not given; the list decides.
        /// </summary>
        Undefined,
        None,
        Ignore,
        Disabled,
        ScrollToTop,
        ScrollToSelection,
        BringSelectedPatientIntoView,
        NavigateToActiveItemAndCenter,
        TopFirst,
        BottomLast
    }
}
