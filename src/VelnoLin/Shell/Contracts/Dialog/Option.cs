/*
 * Describes one choice in an options dialog: its text, an optional icon, and whether choosing it
 * counts as cancelling.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelnoLin.Shell.Contracts.Dialog
{
    public class Option
    {
        private readonly string _description;
        
        public Option(string description, Uri iconUri)
        {
            _description = description;
            // Loads the image from the URI at construction and freezes it so it cannot change
            // later; the other constructors leave Icon null.
            Icon = BitmapFrame.Create(iconUri);
            Icon.Freeze();
        }

        public Option(string description)
        {
            _description = description;
        }

        /// <summary>
        /// A cancellation option closes the dialog like its close button does.
        /// </summary>
        public Option(string description, bool isCancellation)
            : this(description)
        {
            IsCancellation = isCancellation;
        }

        public string Description => _description;
        public bool IsCancellation { get; }
        public ImageSource Icon { get; private set; }
    }
}
