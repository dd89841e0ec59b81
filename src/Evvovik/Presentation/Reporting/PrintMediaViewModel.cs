using System.Windows.Documents;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;
using VelnoLin.Presentation.Common;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    ///     A view model to print media.
    /// </summary>
    public class PrintMediaViewModel : ViewModelBase, IPrintMediaViewModel
    {
        private readonly INotifyPropertyChangedTalkThroughListener _listener;
        private IPrintMediaModel _model;

        /// <summary>
        ///     Instantiates a new instance of the <see cref="PrintMediaViewModel" /> class.
        /// </summary>
        public PrintMediaViewModel(INotifyPropertyChangedTalkThroughListener listener)
        {
            _listener = listener;

            // Print is only enabled once a model is set and it reports that a document can be
            // rendered; the null check guards the period before Model is assigned.
            PrintCommand = new FenterixUICommand(() => Model.RenderPrintDocument(), () => Model != null && Model.CanRenderPrintDocument());
            // Back has no can-execute check, so it relies on Model being set before the command is
            // invoked.
            BackCommand = new FenterixUICommand(() => Model.Finish());
        }

        #region IPrintMediaViewModel Members

        /// <summary>
        ///     Gets the print command.
        /// </summary>
        public ICommand PrintCommand { get; private set; }

        /// <summary>
        ///     Gets the back command.
        /// </summary>
        public ICommand BackCommand { get; private set; }

        /// <summary>
        ///     Gets the print document.
        /// </summary>
        public FixedDocumentSequence PrintDocument
        {
            get { return Model.PrintDocument; }
        }

        /// <summary>
        ///     Gets or sets the print media model.
        /// </summary>
        public IPrintMediaModel Model
        {
            get { return _model; }
            set
            {
                // The previous model's subscriptions are removed before the field is replaced, so
                // an old model can no longer raise changes on this view model.
                _model.InvokeOnInstanceIfNotNull(m => _listener.DetachAll());

                // Raises a change for Model only when the new value differs from the current one.
                CompareSetRaiseProperty(ref _model, value, () => Model);

                // Subscribing to the new model's PrintDocument makes the view rebind the document
                // and re-query the print command whenever a new document is rendered.
                _model.InvokeOnInstanceIfNotNull(m => _listener.Attach(m, m2 => m2.PrintDocument, () =>
                {
                    RaisePropertyChanged(() => PrintDocument);
                    // The print command's can-execute depends on the model's document state, so it
                    // has to be re-queried whenever that state changes.
                    PrintCommand.Cast<FenterixUICommand>().RaiseCanExecuteChanged();
                }));
            }
        }

        #endregion
    }
}
