using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Tools;

namespace Evvovik.ImportModule
{
    /// <summary>
    /// The picture shown for a patient without a photo: the male or female icon, or the neutral one when the sex is
    /// unknown.
    /// </summary>
    public class PatientDummy
    {
        public PatientDummy(Sex sex)
        {
            var icon = sex == Sex.Male ? "IconMale" : sex == Sex.Female ? "IconFemale" : "IconDummy";
            Image = new BitmapImage(new Uri($"pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/Big/{icon}.png", UriKind.Absolute));
        }

        public ImageSource Image { get; }
    }
}
