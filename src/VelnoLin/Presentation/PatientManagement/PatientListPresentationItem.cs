/*
 * Mirrors one patient model as a row of a patient list, copying its names, card id, dates and
 * deleted flag into its own fields. A model is attached directly, attached from a finished task,
 * or cleared by Reset. Each of these paths takes the shared lock, moves the weak property-change
 * subscription to the new model, re-reads the fields and then raises PatientDataLoaded. While a
 * model is attached, a "Patient" change on it re-reads every field. Change notifications and
 * context-menu rebuilds are passed to the dispatcher context's BeginInvoke instead of being run
 * inline.
 */
namespace VelnoLin.Presentation.PatientManagement
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Linq;
   using System.Threading.Tasks;
   using VelnoLin.Business.PatientManagement.Contracts;
   using VelnoLin.Presentation.Common.Contracts.ContextMenu;
   using VelnoLin.Presentation.PatientManagement.Contracts;
   using VelnoLin.Tools.Extensions.Logging.Contracts;
   using VelnoLin.Tools.Extensions.Threading.Contracts;

   public sealed class PatientListPresentationItem : IPatientListPresentationItem
   {
      /// <summary>
      /// Weak-event filter: only model notifications naming "Patient" reach
      /// HandlePatientModelPropertyChanged, and changes reported under other property names are
      /// ignored.
      /// </summary>
      private const string PATIENT_DTO_PROPERTY_NAME = "Patient";
      private readonly IUIDispatcherContext _dispatcher;
      private readonly ILoggerService _loggerService;
      private readonly ILogger _logger;
      private IPatientModel _patientModel;
      private string _lastName;
      private string _firstName;
      private string _cardId;
      private DateTime? _birthDate;
      private DateTime? _latestMediaDate;
      private bool _isDeleted;
      private Func<IPatientListPresentationItem, IList<ContextMenuItem>> _contextMenuFactory;
      /// <summary>
      /// Guards the model reference, its subscription and the refresh of the copied fields, since
      /// attaching can also run inside a task continuation.
      /// </summary>
      private readonly object _lock;

      public PatientListPresentationItem(IUIDispatcherContext dispatcher, ILoggerService loggerService, int index)
         : this(dispatcher, loggerService, null, index)
      {
         _lock = new object();
      }

      /// <summary>
      /// Subscribes and fills the fields in one locked step; with a null model the row starts in
      /// the empty state set by RefreshProperties.
      /// </summary>
      public PatientListPresentationItem(IUIDispatcherContext dispatcher, ILoggerService loggerService, IPatientModel patientModel, int index)
      {
         this._lock = new object();
         this.Index = index;
         this._dispatcher = dispatcher;
         this._loggerService = loggerService;
         // The logger is optional: with a null logger service every warning below is skipped
         // through the null-conditional calls.
         this._logger = loggerService?.GetLogger(this.GetType());
         this._patientModel = patientModel;
         lock (this._lock)
         {
            if (_patientModel != null)
            {
               PropertyChangedEventManager.AddHandler(_patientModel, HandlePatientModelPropertyChanged, PATIENT_DTO_PROPERTY_NAME);
            }
            RefreshProperties();
         }
      }

      public event EventHandler<PatientEventArgs> PatientDataLoaded;



      public IPatientModel PatientModel
      {
         get { return this._patientModel; }
         // The attach path writes _patientModel directly, so a model swap is announced only
         // through the empty-name notification from RefreshProperties, not through this setter.
         private set
         {
            if (this._patientModel == value) { return; }
            this._patientModel = value;
            this.RaisePropertyChangedAsync(nameof(PatientModel));
         }
      }

      public string LastName
      {
         get { return this._lastName; }
         set
         {
            // Writing the same value returns early and raises no notification; each setter here
            // follows this pattern.
            if (this._lastName == value) { return; }
            this._lastName = value;
            this.RaisePropertyChangedAsync(nameof(LastName));
         }
      }

      public string FirstName
      {
         get { return this._firstName; }
         set
         {
            if (this._firstName == value) { return; }
            this._firstName = value;
            this.RaisePropertyChangedAsync(nameof(FirstName));
         }
      }

      public string CardId
      {
         get { return this._cardId; }
         set
         {
            if (this._cardId == value) { return; }
            this._cardId = value;
            this.RaisePropertyChangedAsync(nameof(CardId));
         }
      }

      public DateTime? BirthDate
      {
         get { return this._birthDate; }
         set
         {
            if (this._birthDate == value) { return; }
            this._birthDate = value;
            this.RaisePropertyChangedAsync(nameof(BirthDate));
         }
      }

      public DateTime? LatestMediaDate
      {
         get { return this._latestMediaDate; }
         set
         {
            if (this._latestMediaDate == value) { return; }
            this._latestMediaDate = value;
            this.RaisePropertyChangedAsync(nameof(LatestMediaDate));
         }
      }

      public bool IsDeleted
      {
         get { return this._isDeleted; }
         set
         {
            if (this._isDeleted == value) { return; }
            this._isDeleted = value;
            this.RaisePropertyChangedAsync(nameof(IsDeleted));
         }
      }

      public int Index { get; set; }
      /// <summary>
      /// Derived from IsPatientLoaded, so it reads the model reference under the same lock.
      /// </summary>
      public bool IsEmpty => !this.IsPatientLoaded;

      public Func<IPatientListPresentationItem, IList<ContextMenuItem>> ContextMenuFactory
      {
         get { return this._contextMenuFactory; }
         set
         {
            if (this._contextMenuFactory == value) { return; }
            this._contextMenuFactory = value;
            this.RaisePropertyChangedAsync(nameof(ContextMenuFactory));
            // A new factory makes the current menu items stale, so a rebuild is queued after the
            // notification.
            this.UpdateContextMenuAsync();
         }
      }
      public ContextMenuConfig ContextMenuConfig { get; } = new ContextMenuConfig();

      public void AttachData(IPatientModel dataObject)
      {
         ExecuteAttachOperation(dataObject);
      }

      /// <summary>
      /// Returns at once. The continuation runs whatever state the task ends in, and the Task
      /// overload of ExecuteAttachOperation turns a fault or cancellation into a null attach.
      /// </summary>
      public void AttachDataAsync(Task<IPatientModel> task)
      {
         task.ContinueWith(ExecuteAttachOperation);
      }

      public object Clone()
      {
         // The copy shares the same model instance and subscribes to it itself, so both rows
         // refresh on a "Patient" change.
         return new PatientListPresentationItem(_dispatcher, _loggerService, PatientModel, Index);
      }

      /// <summary>
      /// Rows compare by their models' Key: two rows without a model are equal, and a row with a
      /// model never equals one without. Different model objects whose Key values are equal under
      /// == make their rows equal.
      /// </summary>
      public override bool Equals(object obj)
      {
         if (!(obj is PatientListPresentationItem operand))
            return false;

         if (operand.PatientModel == null)
         {
            if (PatientModel != null)
            {
               return false;
            }

            return true;
         }

         if (PatientModel == null)
         {
            return false;
         }

         return operand.PatientModel.Key == PatientModel.Key;
      }

      public override int GetHashCode()
      {
         return base.GetHashCode();
      }

      /// <summary>
      /// Clears the row through the same path as an attach: the subscription is dropped, the fields
      /// take their empty values, and PatientDataLoaded still fires with a null patient.
      /// </summary>
      public void Reset()
      {
         ExecuteAttachOperation((IPatientModel)null);
      }

      public bool IsPatientLoaded
      {
         get
         {
            lock (_lock)
            {
               return PatientModel != null;
            }
         }
      }

      /// <summary>
      /// Writes the backing fields directly, bypassing the setters and their per-property checks.
      /// It then raises a single notification with an empty property name, which WPF bindings treat
      /// as all properties changed. Every caller holds _lock.
      /// </summary>
      private void RefreshProperties()
      {
         if (_patientModel != null)
         {
            // Names are trimmed, so a padded value from the model is shown without surrounding
            // spaces.
            _lastName = _patientModel.LastName.Trim();
            _firstName = _patientModel.FirstName.Trim();
            _cardId = _patientModel.CardId;
            _latestMediaDate = _patientModel.LatestMediaDate;
            _birthDate = _patientModel.BirthDate;
            _isDeleted = _patientModel.IsDeleted;
         }
         else
         {
            _lastName = string.Empty;
            _firstName = string.Empty;
            _cardId = string.Empty;
            // Without a model the dates become DateTime.MinValue rather than null.
            _latestMediaDate = DateTime.MinValue;
            _birthDate = DateTime.MinValue;
            _isDeleted = false;
         }

         RaisePropertyChangedAsync(string.Empty);
      }

      /// <summary>
      /// The sender and event data are not used: any "Patient" notification re-reads all fields
      /// from the current model.
      /// </summary>
      private void HandlePatientModelPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
      {
         lock (_lock)
         {
            RefreshProperties();
         }
      }

      private void ExecuteAttachOperation(IPatientModel patient)
      {
         lock (_lock)
         {
            if (_patientModel != null)
            {
               // The old model's handler is removed before the field is replaced, so the model
               // being dropped no longer triggers refreshes of this row.
               PropertyChangedEventManager.RemoveHandler(_patientModel, HandlePatientModelPropertyChanged, PATIENT_DTO_PROPERTY_NAME);
            }

            this._patientModel = patient;

            if (_patientModel != null)
            {
               PropertyChangedEventManager.AddHandler(_patientModel, HandlePatientModelPropertyChanged, PATIENT_DTO_PROPERTY_NAME);
            }
            RefreshProperties();
         }

         // Raised outside the lock with the patient that was passed in, which is null after Reset
         // or a failed load.
         PatientDataLoaded?.Invoke(this, new PatientEventArgs(patient));
      }

      private void ExecuteAttachOperation(Task<IPatientModel> task)
      {
         IPatientModel result = null;

         // Result is read only on success, because reading it on a faulted or canceled task would
         // throw. Those cases fall through with result still null.
         if (task.IsFaulted || task.IsCanceled)
         {
            if (task.IsFaulted)
            {
               _logger?.Warn("An exception occurred during loading of a patient model for UI presentation in a patient list.", task.Exception);
            }

            if (task.IsCanceled)
            {
               _logger?.Warn("A patient loading task has been canceled that should have loaded a patient for UI presentation in a patient list.");
            }
         }
         else
         {
            result = task.Result;

            if (result == null)
            {
               _logger?.Warn(string.Format("The resulting patient instance retrieved for attaching to UI presentation in a patient list is NULL, i.e. not found by index {0} in page.",
                                          Index));
            }
         }

         // Every outcome attaches something, so a failed or empty load leaves the row empty and
         // PatientDataLoaded fires with null.
         ExecuteAttachOperation(result);
      }

      private void UpdateContextMenuAsync()
      {
         _dispatcher.BeginInvoke(UpdateContextMenu);
      }

      private void RaisePropertyChangedAsync(string propertyName)
      {
         _dispatcher.BeginInvoke(() => RaisePropertyChanged(propertyName));
      }

      /// <summary>
      /// Rebuilds from scratch: with no factory, or with a factory that returns null or no items,
      /// the menu ends up empty.
      /// </summary>
      private void UpdateContextMenu()
      {
         ContextMenuConfig.Children.Clear();

         IList<ContextMenuItem> children = ContextMenuFactory?.Invoke(this);
         if ((children != null) && children.Any())
         {
            ContextMenuConfig.Children.AddRange(children);
         }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      private void RaisePropertyChanged(string propertyName)
      {
         PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
   }
}
