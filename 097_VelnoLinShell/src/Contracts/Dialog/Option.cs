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
            // Frozen so the image can be shared across threads; loading fails here if the URI
            // cannot be read.
            Icon = BitmapFrame.Create(iconUri);
            Icon.Freeze();
        }

        public Option(string description)
        {
            // Icon stays null for options without an icon.
            _description = description;
        }

        public string Description => _description;
        public ImageSource Icon { get; private set; }
    }
}
