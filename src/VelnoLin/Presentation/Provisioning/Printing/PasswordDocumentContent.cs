using System.Collections.Generic;

namespace VelnoLin.Presentation.Provisioning.Printing
{
    /// <summary>
    /// Content information to be generated into a password document.
    /// </summary>
    public class PasswordDocumentContent
    {
        /// <summary>
        /// Every text field may be null, and plain auto properties would behave exactly the same as
        /// these backing fields.
        /// </summary>
        private string headerText;
        private string descriptionText;
        /// <summary>
        /// Nothing creates a default list, so this stays null until assigned; callers must check it
        /// before iterating.
        /// </summary>
        private IList<PasswordDocumentLine> passwordLines;
        private string footerText;

        /// <summary>
        /// Generic text on top of the document.
        /// </summary>
        public string HeaderText
        {
            get
            {
                return this.headerText;
            }
            set
            {
                this.headerText = value;
            }
        }

        /// <summary>
        /// Text under the header text.
        /// </summary>
        public string DescriptionText
        {
            get
            {
                return this.descriptionText;
            }
            set
            {
                this.descriptionText = value;
            }
        }

        /// <summary>
        /// Password lines type of the document.
        /// </summary>
        public IList<PasswordDocumentLine> PasswordLines
        {
            get
            {
                return this.passwordLines;
            }
            set
            {
                this.passwordLines = value;
            }
        }

        /// <summary>
        /// Footer text at the end of the document.
        /// </summary>
        public string FooterText
        {
            get
            {
                return this.footerText;
            }
            set
            {
                this.footerText = value;
            }
        }
    }
}
