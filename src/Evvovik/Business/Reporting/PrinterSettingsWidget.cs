/*
 * Lets a widget edit the paper size and page orientation of a print media model and tells its view
 * to refresh through the UpdateWidget callback. The callback runs after each write of either
 * setting and, through a property-change listener, whenever the model's SelectedPrinter changes.
 * The listener follows the bound model: on every context change it is detached from the old model
 * and attached to the new one. Each instance, clones included, takes its own listener from the
 * factory passed to the constructor.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;
using Evvovik.Sidexis.Business.Common.Reporting;

namespace Evvovik.Business.Reporting
{
    public class PrinterSettingsWidget : WidgetModelBase<IPrintMediaModel>, IPrinterSettingsWidget
    {
        #region Fields

        /// <summary>
        /// Factory kept so Clone can give the copy a listener of its own.
        /// </summary>
        private readonly Func<INotifyPropertyChangedListener> _getNewPropertyChangedListener;
        private INotifyPropertyChangedListener _notifyPropertyChangedListener;

        #endregion

        #region Constructors and destructors

        public PrinterSettingsWidget( Func<INotifyPropertyChangedListener> getNewPropertyChangedListener,WidgetCategoryModel category)
            : base(SidexisWidgetIds.PrintPreview_PrinterSettings, category)
        {
            _getNewPropertyChangedListener = getNewPropertyChangedListener;
            // The first listener is created here, before any context is set.
            _notifyPropertyChangedListener = _getNewPropertyChangedListener();
        }

        #endregion

        #region Public Properties

        public bool IsModifiable
        {
            get
            {
                // True only when a printer is selected and the model's printer list is not empty.
                return Context.GetValueOrDefault(
                    i => i.SelectedPrinter != null && i.AvailablePrinters.IsNotNullOrEmpty())
                            ? true
                            : false;
            }
        }

        public System.Collections.Generic.IEnumerable<PaperSize> SupportedPaperSizes
        {
            get
            {
                // A null context gives an empty sequence rather than null.
                if (Context == null)
                    return Enumerable.Empty<PaperSize>();

                return Context.AvailablePaperSizes;
            }
        }

        public PaperSize SelectedPaperSize
        {
            get
            {
                return Context.GetValueOrDefault(i => i.SelectedPaperSize);
            }
            set
            {
                Context.InvokeOnInstanceIfNotNull(i =>
                    {
                        // The model is updated before the refresh callback runs, so the view reads
                        // the new value.
                        i.SelectedPaperSize = value;
                        UpdatePrinterSettings();
                    });
            }
        }

        public PageOrientation SelectedPageOrientation
        {
            get
            {
                return Context.GetValueOrDefault(i => i.SelectedPageOrientation);
            }
            set
            {
                Context.InvokeOnInstanceIfNotNull(i =>
                {
                    i.SelectedPageOrientation = value;
                    UpdatePrinterSettings();
                });
            }
        }

        /// <summary>
        /// Set from outside; UpdatePrinterSettings is the only caller, after setter writes and
        /// SelectedPrinter changes.
        /// </summary>
        public Action UpdateWidget { get; set; }

        #endregion

        #region Public Methods and Operators

        public override void Reset()
        {
            Context = null;
        }

        public override bool IsReadyForContext(IPrintMediaModel context)
        {
            return context != null;
        }

        public override IWidgetModel<IPrintMediaModel> Clone()
        {
            var clone = (PrinterSettingsWidget)base.Clone();
            // Replaces the clone's listener with a new one so the clone's attach and detach calls
            // go through its own listener, not the original's.
            clone._notifyPropertyChangedListener = _getNewPropertyChangedListener();
            return clone;
        }

        #endregion

        #region Protected and Private methods

        protected override void ContextChanged(IPrintMediaModel oldValue, IPrintMediaModel newValue)
        {
            // Detach runs before attach so the listener does not keep following a model the widget
            // no longer shows.
            DetachEvents(oldValue);
            AttachEvents(newValue);
        }

        private void AttachEvents(IPrintMediaModel printMediaModel)
        {
            printMediaModel.InvokeOnInstanceIfNotNull(i =>
                {
                    // A change of SelectedPrinter triggers the same refresh as a write through the
                    // paper size or orientation setters.
                    _notifyPropertyChangedListener.Attach(
                        i,
                        x => x.SelectedPrinter,
                        UpdatePrinterSettings);
                });
        }

        private void DetachEvents(IPrintMediaModel printMediaModel)
        {
            printMediaModel.InvokeOnInstanceIfNotNull(i => _notifyPropertyChangedListener.Detach(i));
        }

        private void UpdatePrinterSettings()
        {
            UpdateWidget.InvokeIfNotNull();
        }

        #endregion

    }
}
