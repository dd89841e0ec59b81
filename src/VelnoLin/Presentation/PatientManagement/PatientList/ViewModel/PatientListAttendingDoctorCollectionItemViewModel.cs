/*
 * Wraps one attending-doctor user as a list item that carries display text, search text, sort text
 * and identifiers, built either from an IUserModel or from raw values. Guid, Key and OrderText are
 * fixed once constructed. Update refreshes DisplayName and TextSearch from a user model and
 * notifies both. Subscribers live in one delegate field that the event accessors change without
 * locks and that RaisePropertyChanged reads once before invoking.
 */
using VelnoLin.Business.UserManagement.Contracts;
using System;
using System.ComponentModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed class PatientListAttendingDoctorCollectionItemViewModel : INotifyPropertyChanged
    {
        #region Variables

        private string _displayName;
        private string _textSearch;
        private readonly string _orderText;
        private readonly Guid? _guid;
        private readonly int? _key;
        private PropertyChangedEventHandler _propertyChanged;

        #endregion

        #region Properties

        public string DisplayName { get => this._displayName; private set { this._displayName = value; } }
        public string TextSearch { get => this._textSearch; private set { this._textSearch = value; } }
        public string OrderText => this._orderText;
        public Guid? Guid => this._guid;
        public int? Key => this._key;

        #endregion

        #region Events

        /// <summary>
        /// Each accessor snapshots the delegate, builds the combined or reduced delegate and swaps
        /// it in with CompareExchange; if another thread changed the field meanwhile, the returned
        /// value differs from the snapshot and the loop retries from that newer value, so no
        /// concurrent subscription is lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                var propertyChanged = this._propertyChanged;

                PropertyChangedEventHandler origianlPropertyChanged;

                do
                {
                    origianlPropertyChanged = propertyChanged;

                    var newPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(origianlPropertyChanged, value);

                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, newPropertyChanged, origianlPropertyChanged);
                }
                while (origianlPropertyChanged != propertyChanged);
            }

            remove
            {
                var propertyChanged = this._propertyChanged;

                PropertyChangedEventHandler origianlPropertyChanged;

                do
                {
                    origianlPropertyChanged = propertyChanged;

                    var newPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(origianlPropertyChanged, value);

                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, newPropertyChanged, origianlPropertyChanged);
                }
                while (origianlPropertyChanged != propertyChanged);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A null attendingDoctor throws NullReferenceException on the first member access;
        /// LastName feeds both TextSearch and OrderText, while FullName feeds DisplayName.
        /// </summary>
        public PatientListAttendingDoctorCollectionItemViewModel(IUserModel attendingDoctor)
        {
            this._guid = attendingDoctor.Guid;
            this._key = attendingDoctor.Key;
            this.DisplayName = attendingDoctor.FullName;
            this.TextSearch = attendingDoctor.LastName;
            this._orderText = attendingDoctor.LastName;
        }

        /// <summary>
        /// Values are stored exactly as passed, with no null or consistency checks.
        /// </summary>
        public PatientListAttendingDoctorCollectionItemViewModel(Guid? guid, int? key, string displayName, string textSearch, string orderText)
        {
            this._guid = guid;
            this._key = key;
            this.DisplayName = displayName;
            this.TextSearch = textSearch;
            this._orderText = orderText;
        }

        #endregion

        /// <summary>
        /// OrderText, Guid and Key are not refreshed, so sorting keeps the LastName from
        /// construction; both notifications are raised even when the texts did not change.
        /// </summary>
        public void Update(IUserModel attendingDoctor)
        {
            this.DisplayName = attendingDoctor.FullName;
            this.TextSearch = attendingDoctor.LastName;
            this.RaisePropertyChanged(nameof(this.DisplayName));
            this.RaisePropertyChanged(nameof(this.TextSearch));
        }

        #region Private methods

        private void RaisePropertyChanged(string propertyName)
        {
            // Reading the field into a local once means a concurrent remove that empties the field
            // after the null check cannot make the call below hit null.
            PropertyChangedEventHandler propertyChangedEventHandler = this._propertyChanged;

            if (propertyChangedEventHandler == null)
            {
                return;
            }

            propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
