using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    /// Represents a common model that is used for "default headers and footers" found
    /// in reports and scan cards.
    /// </summary>
    public sealed class DefaultHeaderFooterInfo : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Patient and practice start as null until they are set.
        /// </summary>
        private ReportPatientInfo _patient;
        private PracticeInfo _practice;
        /// <summary>
        /// The title starts empty rather than null, so bindings show an empty string.
        /// </summary>
        private string _title = string.Empty;

        /// <summary>
        /// Gets or sets the title of a report.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { CompareSetRaiseProperty(ref _title, value, () => Title); }
        }

        /// <summary>
        /// Gets or sets the patient info.
        /// </summary>
        public ReportPatientInfo Patient
        {
            get { return _patient; }
            set { CompareSetRaiseProperty(ref _patient, value, () => Patient); }
        }

        /// <summary>
        /// Gets or sets practice info.
        /// </summary>
        public PracticeInfo Practice
        {
            get { return _practice; }
            set { CompareSetRaiseProperty(ref _practice, value, () => Practice); }
        }
    }

    /// <summary>
    /// One finding line, holding its text and the region list it applies to. Both strings start
    /// empty.
    /// </summary>
    public sealed class FindingItem : NotifyPropertyChangedBase
    {
        private string _findingText = string.Empty;
        private string _regionList = string.Empty;

        public string RegionList
        {
            get { return _regionList; }
            set { CompareSetRaiseProperty(ref _regionList, value, () => RegionList); }
        }

        public string FindingText
        {
            get { return _findingText; }
            set { CompareSetRaiseProperty(ref _findingText, value, () => FindingText); }
        }
    }
}
