namespace VelnoLin.Tools
{
    using System.Windows;
    using System.Windows.Media;

    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Infrastructure.Core;

    /// <summary>
    /// Specialization of <see cref="ApplicationInfo"/> specific to the Shell.
    /// </summary>
    public class ShellApplicationInfo : ApplicationInfo
    {
        /// <summary>
        /// The application logo.
        /// </summary>
        private static ImageSource logo;

        /// <summary>
        /// Gets or sets the application logo.
        /// </summary>
        public static ImageSource Logo
        {
            // The static field is shared by every instance, so setting the logo affects all users
            // of this class; it stays null until assigned.
            get
            {
                return logo;
            }

            set
            {
                logo = value;
            }
        }

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ShellApplicationInfo"/> class.
        /// </summary>
        public ShellApplicationInfo()
        {
            // The assembly details are read once by ApplicationInfo's static constructor.
        }
        #endregion
    }
}
