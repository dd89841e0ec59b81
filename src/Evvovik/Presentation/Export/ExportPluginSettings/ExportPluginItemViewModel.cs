/*
 * Represents one export plugin row, holding its persistence identifier, its instance and whether
 * it is active. Every change to the activation state calls the supplied callback.
 */
using System;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Export;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
    public class ExportPluginItemViewModel : ViewModelBase
    {
        private readonly Action _modifyAction;

        public ExportPluginItemViewModel(string persistenceIdentifier, IExportPlugin instance, bool activationState, Action onModify)
        {
            // This runs before _modifyAction is assigned, so the null-conditional call skips the
            // callback and setting the initial state does not count as a modification.
            ActivationState = activationState;
            _modifyAction = onModify;
            PersistenceIdentifier = persistenceIdentifier;
            Instance = instance;
        }

        public string PersistenceIdentifier { get; private set; }
        public IExportPlugin Instance { get; private set; }
        

        #region Property ActivationState

        private bool _activationState;

        public bool ActivationState
        {
            get { return _activationState; }
            set
            {
                _activationState = value;
                // The callback runs on every assignment, even when the value is unchanged.
                _modifyAction?.Invoke();
                RaisePropertyChanged(() => ActivationState);
            }
        }
        #endregion
    }
}
