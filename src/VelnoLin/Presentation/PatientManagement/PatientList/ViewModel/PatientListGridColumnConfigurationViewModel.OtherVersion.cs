/*
 * Holds one patient list grid column's id, position, width and visibility flags, and raises
 * PropertyChanged on each change. Each notifying setter ignores an equal value. A different value
 * sets the IsChanged flag before notifying, so IsChanged tells the owning configuration view model
 * that something was edited since its flags were last cleared. IsChanged can itself be reset from
 * outside and then notifies too. StickyInArchive is a plain property with neither notification nor
 * change tracking.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public class PatientListGridColumnConfigurationViewModel : INotifyPropertyChanged
    {
        private double? _width;
        private string _id;
        private string _localizedName;
        private bool _shouldBeVisible;
        /// <summary>
        /// Starts false by default; the owning view model sets it through ApplyHipaaConfiguration.
        /// </summary>
        private bool _canBeVisible;
        private bool _isVisible;
        private int _index;
        private bool _isChanged;

        public string Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    // The flag is set before the event, so handlers already see IsChanged as true.
                    _isChanged = true;
                    _id = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int Index
        {
            get => _index;
            set
            {
                if (_index != value)
                {
                    _isChanged = true;
                    _index = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public double? Width
        {
            get => _width;
            set
            {
                if (_width != value)
                {
                    _isChanged = true;
                    _width = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool ShouldBeVisible
        {
            get => _shouldBeVisible;
            set
            {
                if (_shouldBeVisible != value)
                {
                    _isChanged = true;
                    _shouldBeVisible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool CanBeVisible
        {
            get => _canBeVisible;
            set
            {
                if (_canBeVisible != value)
                {
                    // CanBeVisible and IsVisible also mark the column changed, although the owning
                    // view model saves only Index, ShouldBeVisible and Width.
                    _isChanged = true;
                    _canBeVisible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isChanged = true;
                    _isVisible = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool IsChanged
        {
            get => _isChanged;
            set
            {
                // Changes only the flag and its notification; the other properties stay as they
                // are.
                if (_isChanged != value)
                {
                    _isChanged = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public bool StickyInArchive { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            // The handler is copied to a local so a concurrent unsubscribe cannot null it between
            // the check and the call.
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }
}
