namespace VelnoLin.Presentation.Provisioning.Printing
{
    /// <summary>
    /// Password document type line. Used for the creation of the document.
    /// </summary>
    public class PasswordDocumentLine
    {
        /// <summary>
        /// The label and password are set separately, and neither is checked for null or empty.
        /// </summary>
        private string passwordLabel;
        /// <summary>
        /// The password is held as a plain string with no masking, so anything that reads this line
        /// gets the clear value.
        /// </summary>
        private string password;

        /// <summary>
        /// Password label.
        /// </summary>
        public string PasswordLabel
        {
            get
            {
                return this.passwordLabel;
            }
            set
            {
                this.passwordLabel = value;
            }
        }

        /// <summary>
        /// Password.
        /// </summary>
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
            }
        }
    }
}
