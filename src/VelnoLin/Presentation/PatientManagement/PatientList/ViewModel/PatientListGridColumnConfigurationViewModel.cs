/*
 * Holds the state of one grid column (id, position, width, the requested visibility and whether
 * visibility is allowed) and raises PropertyChanged only when a value actually changes. IsVisible
 * is derived: it is true only when both ShouldBeVisible and CanBeVisible are true, and the setters
 * of those two compare it before and after so it is notified only when it flips. Index,
 * ShouldBeVisible and Width mark the column as changed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed class PatientListGridColumnConfigurationViewModel : INotifyPropertyChanged
    {
        #region Variables

        private string _id;
        private int _index;
        private bool _shouldBeVisible;
        private bool _canBeVisible;
        private double? _width;

        /// <summary>
        /// Written directly by the Index, ShouldBeVisible and Width setters, bypassing the
        /// IsChanged setter, so no IsChanged notification fires then; Id and CanBeVisible leave it
        /// untouched.
        /// </summary>
        private bool _isChanged;

        #endregion

        #region Properties

        public string Id { get => _id; set { if (_id != value) { _id = value; NotifyPropertyChanged(nameof(Id)); } } }
        
        public int Index 
        { 
            get => _index; 
            
            set 
            { 
                if (_index != value)
                {
                    _index = value;
                    _isChanged = true;

                    NotifyPropertyChanged(nameof(Index)); 
                }
            } 
        }

        public bool IsVisible
        {
            get
            {
                if (_shouldBeVisible)
                {
                    return _canBeVisible;
                }

                return false;
            }
        }

        public bool CanBeVisible 
        { 
            get => _canBeVisible; 
            
            // Internal setter that does not mark the column as changed.
            internal set 
            {
                if (_canBeVisible != value)
                {
                    // Example: with ShouldBeVisible true and CanBeVisible true, IsVisible is true;
                    // setting false makes it false, so IsVisible is notified too, whereas with
                    // ShouldBeVisible false only CanBeVisible is notified.
                    var visibility = IsVisible;

                    _canBeVisible = value;
                    NotifyPropertyChanged(nameof(CanBeVisible));

                    if(visibility != IsVisible)
                    {
                        NotifyPropertyChanged(nameof(IsVisible));
                    }
                }
            } 
        }

        public bool ShouldBeVisible
        { 
            get => _shouldBeVisible;

            set 
            {
                if(_shouldBeVisible != value)
                {
                    var visibility = IsVisible;

                    _shouldBeVisible = value;
                    _isChanged = true;
                    NotifyPropertyChanged(nameof(ShouldBeVisible));

                    if (visibility != IsVisible)
                    {
                        NotifyPropertyChanged(nameof(IsVisible));
                    }
                }
            }
        }

        public double? Width 
        { 
            get => _width;

            set 
            { 
                // Nullable Equals treats null and null as equal, so setting null twice raises
                // nothing.
                if(!_width.Equals(value))
                {
                    _width = value;
                    _isChanged = true;
                    NotifyPropertyChanged(nameof(Width));
                }
            } 
        }

        public bool IsChanged 
        
        { 
            get => _isChanged; 
            
            internal set 
            { 
                // Because other setters may already have set the field to true silently, assigning
                // true here then raises nothing.
                if(!_isChanged.Equals(value)) 
                {
                    _isChanged = value;
                    NotifyPropertyChanged(nameof(IsChanged));
                } 
            } 
        }

        #endregion

        #region Event

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        public PatientListGridColumnConfigurationViewModel()
        {
            // ShouldBeVisible starts false, so IsVisible stays false until ShouldBeVisible is set.
            this._canBeVisible = true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// CallerMemberName supplies the caller's name when the argument is omitted, though every
        /// call here passes nameof explicitly; the local copy guards against the handler being
        /// removed between check and call.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;

            if (handler == null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
