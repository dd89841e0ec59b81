namespace VelnoLin.Shell.Settings {
	using System;
	using System.Linq.Expressions;
	using VelnoLin.Infrastructure.Core.Assertions;
	using VelnoLin.Shell.Contracts.Settings;
	using VelnoLin.Tools.Exceptions;
	using VelnoLin.Tools.Types;

	/// <summary>
	///     This view's viewmodel.
	/// </summary>
	public class Content : NotifyPropertyChangedBase, IContent {
		#region Fields

		private readonly Func<object> _viewFactory;
		private readonly Action<IContent> _onSave;
		private readonly Action<IContent> _onReset;
		private readonly Action<IContent> _onClose;
		private object _view;
		private bool _isModified;
		private bool _isRestartRequired;
		private bool _isServerRestartRequired;
		private bool _isSidexisLinkServerRestartRequired;
		private bool _isRestartofAllSidexisClientsRequired;
		private bool _isValid;
		private string _validationError;

		#endregion

		/// <summary>
		///     Creates a new instance of <see cref="Content" />.
		/// </summary>
		/// <param name="viewFactory">
		///     The parameterless function to use to create a view.
		///     Mustn't be null.
		/// </param>
		/// <param name="onSave">
		///     The function to use to save this content.
		///     Mustn't be null.
		/// </param>
		/// <param name="onReset">
		///     The function to use to reset this content.
		///     Mustn't be null.
		/// </param>
		/// <param name="onClose">
		///     (Optional) The function to use to close this content.
		/// </param>
		public Content(Func<object> viewFactory, Action<IContent> onSave, Action<IContent> onReset,
			Action<IContent> onClose = null) {
			// Starts valid with an empty error, matching what EvaluateIsValid returns for an empty
			// ValidationError.
			_isValid = true;
			_validationError = string.Empty;

			Assertion.NotNull(viewFactory, () => viewFactory);
			Assertion.NotNull(onSave, () => onSave);
			Assertion.NotNull(onReset, () => onReset);
			_viewFactory = viewFactory;
			_onSave = onSave;
			_onReset = onReset;
			_onClose = onClose;
		}

		#region IContent implementation

		/// <inheritdoc />
		public object View {
			get => _view;

			set => CompareSetRaiseProperty(ref _view, value);
		}

		/// <inheritdoc />
		public bool IsModified {
			get => _isModified;

			set => CompareSetRaiseProperty(ref _isModified, value);
		}

		/// <inheritdoc />
		public bool IsRestartRequired {
			get => _isRestartRequired;

			set => CompareSetRaiseProperty(ref _isRestartRequired, value);
		}

		/// <inheritdoc />
		public bool IsServerRestartRequired {
			get => _isServerRestartRequired;

			set => CompareSetRaiseProperty(ref _isServerRestartRequired, value);
		}

		/// <inheritdoc />
		public bool IsSidexisLinkServerRestartRequired {
			get => _isSidexisLinkServerRestartRequired;

			set => CompareSetRaiseProperty(ref _isSidexisLinkServerRestartRequired, value);
		}

		/// <inheritdoc />
		public bool IsRestartOfAllClientsRequired {
			get => _isRestartofAllSidexisClientsRequired;

			set => CompareSetRaiseProperty(ref _isRestartofAllSidexisClientsRequired, value);
		}

		/// <inheritdoc />
		public bool IsValid {
			// Reading IsValid re-runs EvaluateIsValid and stores the result, so the getter can
			// raise a change notification for IsValid as a side effect.
			get => UpdateIsValid(false);

			// The assigned value is ignored; setting only triggers re-evaluation through
			// EvaluateIsValid.
			private set => UpdateIsValid(value);
		}
		/// <inheritdoc />
		public string ValidationError {
			get => _validationError;

			// After a change of the error text, IsValid is re-evaluated so that it stays in step
			// with ValidationError; the argument passed is not used.
			set => CompareSetRaiseProperty(ref _validationError, value, (Action)null, (Action)null,
				() => ValidationError, () => UpdateIsValid(_isValid), null);
		}

		/// <inheritdoc />
		public void Save() {
			if (IsModified) {
				// Saving an unsaved but invalid page throws instead of calling the save handler;
				// an unmodified page never reaches the handler or the check.
				if (IsValid) {
					_onSave(this);
					// The error is cleared only after the save handler returns, so an exception
					// from the handler leaves the error and IsModified unchanged.
					ValidationError = string.Empty;
				} else throw new FenterixInvalidOperationException("Cannot save a settings content because it is not valid.");
			}

			IsModified = false;
		}

		/// <inheritdoc />
		public void Reset() {
			_onReset(this);
			ValidationError = string.Empty;
			IsRestartRequired = false;
			IsModified = false;
			// A fresh view is created after the state is cleared, so the reset page shows reloaded
			// values instead of the old controls.
			View = _viewFactory();
		}
		/// <inheritdoc />
		public void Close() {
			// The close handler is optional; without it closing only clears the error, restart and
			// modified flags.
			_onClose?.Invoke(this);
			ValidationError = string.Empty;
			IsRestartRequired = false;
			IsModified = false;
		}

		#endregion

		#region methods

		/// <summary>
		///     This method returns true only if <see cref="ValidationError" /> is empty.
		///     Override in case of more extensive validation checks.
		/// </summary>
		protected virtual bool EvaluateIsValid() => string.IsNullOrEmpty(ValidationError);

		private bool UpdateIsValid(bool dummy) {
			var newValue = EvaluateIsValid();
			CompareSetRaiseProperty(ref _isValid, newValue);
			return _isValid;
		}

		#endregion
	}
}
