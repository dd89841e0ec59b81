namespace VelnoLin.Fundamentals.UI.Controls.OptionsControl
{
    /// <summary>
    /// A statement with a check box in an options dialog, e.g. a warning that the user must tick
    /// as read before an option can be chosen.
    /// </summary>
    public class CheckedOptionItem
    {
        public CheckedOptionItem(bool isChecked, bool isRequired, string text)
        {
            IsChecked = isChecked;
            IsRequired = isRequired;
            Text = text;
        }

        /// <summary>
        /// The dialog sets it from the check box.
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// A required item must be checked before an option that is no cancellation can be chosen.
        /// </summary>
        public bool IsRequired { get; }

        public string Text { get; }
    }
}
