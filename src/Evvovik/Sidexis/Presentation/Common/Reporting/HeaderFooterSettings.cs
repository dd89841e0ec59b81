/*
 * Holds the seven sizes used to lay out a report header or footer: its height, its body and
 * headline font sizes, and a separate font size for each of four site-info rows. Every setter
 * passes its backing field, the new value and a lambda naming the property to the base class's
 * CompareSetRaiseProperty. ReportScaling.Scale builds instances by multiplying each size of a
 * header or footer model by one page scale factor, and it assigns all seven properties.
 */
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public sealed class HeaderFooterSettings : NotifyPropertyChangedBase
    {
        /// <summary>
        /// These are plain doubles that start at 0, so a newly constructed instance has zero height
        /// and zero font sizes until each property is assigned.
        /// </summary>
        private double _fontSize;
        private double _headlineFontSize;
        private double _height;
        private double _fontSizeSiteInfoRow0;
        private double _fontSizeSiteInfoRow1;
        private double _fontSizeSiteInfoRow2;
        private double _fontSizeSiteInfoRow3;

        public double FontSize
        {
            get { return _fontSize; }
            set
            {
                CompareSetRaiseProperty(ref _fontSize, value, () => FontSize);
            }
        }
        
        public double HeadlineFontSize
        {
            get { return _headlineFontSize; }
            set
            {
                CompareSetRaiseProperty(ref _headlineFontSize, value, () => HeadlineFontSize);
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                CompareSetRaiseProperty(ref _height, value, () => Height);
            }
        }
        
        public double FontSizeSiteInfoRow0
        {
            get { return _fontSizeSiteInfoRow0; }
            set
            {
                CompareSetRaiseProperty(ref _fontSizeSiteInfoRow0, value, () => FontSizeSiteInfoRow0);
            }
        }

        public double FontSizeSiteInfoRow1
        {
            get { return _fontSizeSiteInfoRow1; }
            set
            {
                CompareSetRaiseProperty(ref _fontSizeSiteInfoRow1, value, () => FontSizeSiteInfoRow1);
            }
        }

        public double FontSizeSiteInfoRow2
        {
            get { return _fontSizeSiteInfoRow2; }
            set
            {
                CompareSetRaiseProperty(ref _fontSizeSiteInfoRow2, value, () => FontSizeSiteInfoRow2);
            }
        }

        public double FontSizeSiteInfoRow3
        {
            get { return _fontSizeSiteInfoRow3; }
            set
            {
                CompareSetRaiseProperty(ref _fontSizeSiteInfoRow3, value, () => FontSizeSiteInfoRow3);
            }
        }
    }
}
