using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    public sealed class ImageReportInfoItem : NotifyPropertyChangedBase
    {
        private readonly ObservableCollection<FindingItem> _findings;
        /// <summary>
        /// Null means no dose value is present.
        /// </summary>
        private double? _doseAreaProduct;
        /// <summary>
        /// Unset dates stay at DateTime.MinValue.
        /// </summary>
        private System.DateTime _examinationDate;
        private ImageProvider _imageProvider;
        private string _title = string.Empty;

        /// <summary>
        /// Gets or sets the custom title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return _title; }
            set { CompareSetRaiseProperty(ref _title, value, () => Title); }
        }

        /// <summary>
        /// Gets or sets the dose area product.
        /// </summary>
        /// <value>The dose area product.</value>
        public double? DoseAreaProduct
        {
            get { return _doseAreaProduct; }
            set { CompareSetRaiseProperty(ref _doseAreaProduct, value, () => DoseAreaProduct); }
        }

        /// <summary>
        /// Gets or sets the examination date.
        /// </summary>
        /// <value>The examination date.</value>
        public System.DateTime ExaminationDate
        {
            get { return _examinationDate; }
            set { CompareSetRaiseProperty(ref _examinationDate, value, () => ExaminationDate); }
        }

        /// <summary>
        /// Gets or sets the image provider.
        /// </summary>
        public ImageProvider ImageProvider
        {
            get { return _imageProvider; }
            set { CompareSetRaiseProperty(ref _imageProvider, value, () => ImageProvider); }
        }

        /// <summary>
        /// The list can be changed but not replaced; it is an ObservableCollection, so bound views
        /// follow edits.
        /// </summary>
        public IList<FindingItem> Findings
        {
            get { return _findings; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageReportInfoItem"/> class.
        /// </summary>
        public ImageReportInfoItem() : this(new ObservableCollection<FindingItem>() )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageReportInfoItem"/> class.
        /// </summary>
        /// <param name="findings"></param>
        public ImageReportInfoItem(IEnumerable<FindingItem> findings)
        {
            // Copies the given findings, so later changes to the source sequence are not reflected
            // here. A null argument throws.
            _findings = new ObservableCollection<FindingItem>(findings);
        }
    }
}
