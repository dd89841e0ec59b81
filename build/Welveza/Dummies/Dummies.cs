/*
 * Provides minimal implementations of several traybar, shell, repository, widget and print
 * contracts: each member either stores or returns a backing field, or does nothing and returns
 * null, false or an empty sequence. The three traybar classes only hold values in fields;
 * ViewModel and Model have public setters, while the command, icon, tooltip and content properties
 * can be set only from inside their own classes. The controller, repository, registration and
 * print classes keep no state, so their calls can come in any order and never affect later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace WELVEZA.Dummies
{
    /// <summary>
    /// Returns exactly the view model last assigned to it, or null if none has been assigned yet.
    /// </summary>
    class CommandTraybarItemViewDummy : Evvovik.Sidexis.Presentation.Common.Contracts.Traybar.ICommandTraybarItemView
    {
        private Evvovik.Sidexis.Presentation.Common.Contracts.Traybar.ICommandTraybarItemViewModel viewModel;

        public Evvovik.Sidexis.Presentation.Common.Contracts.Traybar.ICommandTraybarItemViewModel ViewModel
        {
            get => viewModel;
            // Plain assignment with no null check and no change notification, so null is accepted
            // and overwrites any earlier value.
            set
            {
                viewModel = value;
            }
        }
    }

    class CommandTraybarItemViewModelDummy : Evvovik.Sidexis.Presentation.Common.Contracts.Traybar.ICommandTraybarItemViewModel
    {
        private PropertyChangedEventHandler propertyChangedEventHandler;
        private Evvovik.Sidexis.Business.Common.Contracts.Traybar.ICommandTraybarItemModel model;
        private System.Windows.Input.ICommand command;
        private object content;

        /// <summary>
        /// Handlers added here are combined into the private delegate field, and removing one that
        /// was never added leaves the field as it was.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { this.propertyChangedEventHandler += value; } remove { this.propertyChangedEventHandler -= value; } }

        public Evvovik.Sidexis.Business.Common.Contracts.Traybar.ICommandTraybarItemModel Model
        {
            get => model;
            set {
                model = value;
            }
        }

        /// <summary>
        /// Command and Content can be assigned only inside this class, so outside readers see the
        /// field values, which start as null.
        /// </summary>
        public System.Windows.Input.ICommand Command { get => command; private set => command = value; }

        public object Content { get => content; private set => content = value; }
    }

    class CommandTraybarItemModelDummy : Evvovik.Sidexis.Business.Common.Contracts.Traybar.ICommandTraybarItemModel
    {
        private System.Windows.Input.ICommand command;
        private System.Windows.Media.Imaging.BitmapSource icon;
        private string tooltipText;
        private object content;

        /// <summary>
        /// All four properties are read-only to other classes and start as null until code in this
        /// class sets them.
        /// </summary>
        public System.Windows.Input.ICommand Command { get => command; private set => command = value; }
        public System.Windows.Media.Imaging.BitmapSource Icon { get => icon; private set => icon = value; }
        public string TooltipText { get => tooltipText; private set => tooltipText = value; }
        public object Content { get => content; private set => content = value; }
    }

    /// <summary>
    /// No method here locks anything; the Lock variants return null, and a using statement over a
    /// null resource skips Dispose, so wrapping a call in using still runs without error.
    /// </summary>
    public class UserInputControllerDummy : VelnoLin.Shell.Contracts.UserInput.IUserInputController
    {
        public IDisposable Lock(Func<IDisposable, object> viewFactory = null, bool deactivateMainWindow = false, bool isAppClosable = false)
        {
            return null;
        }

        public IDisposable LockWithProgress()
        {
            return null;
        }

        public IDisposable LockWithNotActivatableMainWindow()
        {
            return null;
        }

        /// <summary>
        /// Reports false even after Lock calls, because no lock state is recorded anywhere.
        /// </summary>
        public bool IsUiLocked()
        {
            return false;
        }
    }

    /// <summary>
    /// Keeps no storage: Save and SaveMetadata discard their arguments, and the loads return null,
    /// so saving a model and then loading it still yields null.
    /// </summary>
    public class ViewsetRepositoryDummy : VelnoLin.Business.MediaManagement.Contracts.Viewset.IViewsetRepository
    {
        public VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel CreateViewsetScanModel(VelnoLin.Business.PatientManagement.Contracts.IPatientModel patient, VelnoLin.Business.OrderManagement.Contracts.IOrderModel order, string name, System.Windows.Media.Imaging.BitmapSource preview)
        {
            return null;
        }

        public VelnoLin.Data.Dto.Viewsets.ViewsetDto Load(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel model)
        {
            return null;
        }

        public void Save(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel model, VelnoLin.Data.Dto.Viewsets.ViewsetDto metaData)
        {
        }

        public VelnoLin.Data.Dto.Viewsets.ViewsetDto LoadMetadata(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel model)
        {
            return null;
        }

        public VelnoLin.Data.Dto.Viewsets.ViewsetDto LoadMetadata(System.Guid scanModelGuid)
        {
            return null;
        }

        public void SaveMetadata(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel model, VelnoLin.Data.Dto.Viewsets.ViewsetDto metaData)
        {
        }

        public void SaveMetadata(Guid scanModelGuid, VelnoLin.Data.Dto.Viewsets.ViewsetDto metaData)
        {
        }

        /// <summary>
        /// The yield break turns this into an iterator that produces an empty sequence rather than
        /// null, so callers can enumerate the result directly; the DTO argument is never read.
        /// </summary>
        public IEnumerable<VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer> GetContainedMediaSummaries(VelnoLin.Data.Dto.Viewsets.ViewsetDto viewsetDto)
        {
            yield break;
        }

        public void AttachViewBoxDtoAsMetadata(VelnoLin.Business.OrderManagement.Contracts.IOrderModel orderModel, VelnoLin.Data.Dto.Viewsets.ViewBoxDto viewBoxDto)
        {
        }

        public void DetachViewBoxDtoAsMetadata(VelnoLin.Business.OrderManagement.Contracts.IOrderModel orderModel, VelnoLin.Data.Dto.Viewsets.ViewBoxDto viewBoxDto)
        {
        }

        /// <summary>
        /// Both this and GetViewBoxDtoFromOrderMetaData return null for any order model, including
        /// one passed earlier to AttachViewBoxDtoAsMetadata.
        /// </summary>
        public VelnoLin.Data.Dto.Viewsets.ViewBoxDto TryGetViewBoxDtoFromOrderMetaData(VelnoLin.Business.OrderManagement.Contracts.IOrderModel orderModel)
        {
            return null;
        }

        public VelnoLin.Data.Dto.Viewsets.ViewBoxDto GetViewBoxDtoFromOrderMetaData(VelnoLin.Business.OrderManagement.Contracts.IOrderModel orderModel)
        {
            return null;
        }

        public bool HasMetadata(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel model)
        {
            return false;
        }

        public void DeleteMetadata(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel model)
        {
        }
    }

    public class WidgetCatalogRegistrationDummy : VelnoLin.Shell.Widgets.Contracts.IWidgetCatalogRegistration
    {
        /// <summary>
        /// Ignores the name, category and categories list; only the generic constraint still
        /// applies, so TWidget must implement IWidgetModel for a call to compile.
        /// </summary>
        public void RegisterWidget<TWidget>(string widgetName, VelnoLin.Shell.Widgets.Contracts.WidgetCategories category, IEnumerable<VelnoLin.Shell.Widgets.Contracts.IRegistrationCategory> registrationCategories) where TWidget : VelnoLin.Shell.Widgets.Contracts.IWidgetModel
        {
        }
    }

    class PrintWorkflowDummy : Evvovik.Sidexis.Business.Common.Contracts.Reporting.IPrintWorkflow
    {
        /// <summary>
        /// Accepts any object, including null, and returns at once without reading it.
        /// </summary>
        public void Start(object printObject)
        {
        }
    }
}
