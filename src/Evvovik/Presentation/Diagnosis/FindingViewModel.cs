/*
 * Wraps one finding for display and editing in the diagnosis views, exposing its description,
 * image, creation fineprint and anatomic regions. Region strings stored on the finding are parsed
 * into an observable collection at construction, and every later change to that collection is
 * written back to the finding. Text edits and region edits both set IsUserModified. The parent
 * view model supplies the selected doctor for MatchingDoctorSelected and is asked to save view
 * state when a finding first receives text; RefreshDoctor re-raises the two doctor-dependent
 * properties after the selection changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Diagnosis.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    public class FindingViewModel : NotifyPropertyChangedBase
    {
        readonly IDiagnosisViewModel _parentViewModel;
        readonly IFindingModel _findingModel;
        readonly ISiteManager _siteManager;
        readonly ObservableCollection<IAnatomicRegion> _anatomicRegions = new ObservableCollection<IAnatomicRegion>();

        public FindingViewModel(IDiagnosisViewModel parent, IFindingModel findingModel, ISiteManager siteManager)
        {
            _findingModel = findingModel;
            _parentViewModel = parent;
            _siteManager = siteManager;
            var regions = findingModel.ClassicRegions.Select(it => AnatomicRegion.CreateFromString(it, _siteManager.IsDentalChartFDI));
            AnatomicRegions.AddRange(regions);
            // Subscribing only after AddRange keeps the initial load from running
            // HandleAnatomicRegionChanged, which would mark the finding as user-modified and
            // rewrite its regions.
            AnatomicRegions.CollectionChanged += HandleAnatomicRegionChanged;
        }

        public bool IsUserModified { get; internal set; } // indicates user changes

        public ObservableCollection<IAnatomicRegion> AnatomicRegions
        {
            get { return _anatomicRegions; }
        }

        public bool ShowImagePopup
        {
            get
            {
                return DiagnosisPresentationConfiguration.ShowFindingImagePopup;
            }
        }

        public IFindingModel Finding
        {
            get { return _findingModel; }
        }

        public string Fineprint
        {
            // The "g" format gives the current culture's short date plus short time, followed by a
            // space and the responsible doctor's full name.
            get { return string.Format("{0} {1}", _findingModel.CreationTimeStamp.ToString("g"), _findingModel.ResponsibleDoctor.FullName); }
        }

        public BitmapSource Image
        {
            get { return _findingModel.Image; }
        }

        public string Text
        {
            get { return _findingModel.Description; }
            set
            {
                // Runs before the equality check and before the description changes, so the parent
                // sees the finding while it still has an empty description; the Image notification
                // follows because saving is what makes the image available.
                if (value != string.Empty && _findingModel.Description == string.Empty)
                {
                    _parentViewModel.TrySaveViewState(_findingModel);
                    RaisePropertyChanged(() => Image); // Notify that Finding was saved and image should be displayed now
                }

                // Assigning the same text returns without setting IsUserModified or raising Text.
                if (value == _findingModel.Description) // Ignore equal texts
                    return;

                IsUserModified = true;
                _findingModel.Description = value;
                RaisePropertyChanged(() => Text);
            }
        }

        public bool MatchingDoctorSelected
        {
            get
            {
                // Doctors are matched by Guid, not by object reference.
                return _parentViewModel.SelectedDoctor.Guid == _findingModel.ResponsibleDoctor.Guid;
            }
        }

        public string AnatomicRegionString
        {
            get { return AnatomicRegion.BuildAnatomicRegionString(_findingModel.ClassicRegions, _siteManager.IsDentalChartFDI); }
        }

        public void RefreshDoctor()
        {
            RaisePropertyChanged(() => Fineprint);
            RaisePropertyChanged(() => MatchingDoctorSelected);
        }

        void HandleAnatomicRegionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every collection change (add, remove, replace or reset) rebuilds the finding's whole
            // region list from the current collection, converting each region's logical name back
            // to its classic form.
            var regions = AnatomicRegions.Select(it => AnatomicRegion.EnumToClassicRegion(it.LogicalName)).ToList();
            Finding.ClassicRegions.Clear();
            Finding.ClassicRegions.AddRange(regions);
            Finding.ClassicRegions = Finding.ClassicRegions; // Changes must be saved to Finding home row.
            IsUserModified = true;
            RaisePropertyChanged(() => AnatomicRegionString);
        }
    }
}
