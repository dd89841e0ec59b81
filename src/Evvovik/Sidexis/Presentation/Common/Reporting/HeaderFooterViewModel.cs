/*
 * Bundles header and footer size settings with DefaultHeaderFooterInfo data and a page number and
 * page count in one bindable object. Each setter passes its backing field, the new value and a
 * lambda naming the property to the base class's CompareSetRaiseProperty.
 */
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Reporting;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public sealed class HeaderFooterViewModel : NotifyPropertyChangedBase
    {
        private HeaderFooterSettings _settings;
        private DefaultHeaderFooterInfo _data;
        private int _pageNumber;
        private int _pageCount;

        public HeaderFooterSettings Settings
        {
            get { return _settings; }
            set
            {
                CompareSetRaiseProperty(ref _settings, value, () => Settings);
            }
        }

        public DefaultHeaderFooterInfo Data
        {
            get { return _data; }
            set { CompareSetRaiseProperty(ref _data, value, () => Data); }
        }

        public int PageNumber
        {
            get { return _pageNumber; }
            set { CompareSetRaiseProperty(ref _pageNumber, value, () => PageNumber); }
        }

        public int PageCount
        {
            get { return _pageCount; }
            set { CompareSetRaiseProperty(ref _pageCount, value, () => PageCount); }
        }
    }
}
