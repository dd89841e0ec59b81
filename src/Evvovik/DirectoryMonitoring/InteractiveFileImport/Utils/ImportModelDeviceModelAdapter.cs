/*
 * Presents the interactive file import as a device in the device model. It reports itself
 * available and Ready, needs no space and lists no media, and its DoScan opens the file-selection
 * dialog instead of acquiring anything. Patient registration and order state events trigger a
 * CurrentState change notification on the UI thread so bound views re-read the state.
 */
using System;
using Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using Evvovik.ImportModule.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Utils
{
    public class ImportModelDeviceModelAdapter : DeviceModelBase
    {
        private readonly IFenterixContainer _container;

        public ImportModelDeviceModelAdapter(IFenterixContainer container)
        {
            _container = container;
            var eventAggregator = _container.Resolve<VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator>();
            // Event payloads are ignored; only the notification matters.
            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(ev => RaisePropertyChanged("CurrentState"), VelnoLin.Tools.Extensions.Events.Contracts.FenterixThreadOption.UIThread);
            eventAggregator.GetEvent<OrderStateChangedEvent>().Subscribe(ev => RaisePropertyChanged("CurrentState"), VelnoLin.Tools.Extensions.Events.Contracts.FenterixThreadOption.UIThread);
        }

        public override string Location { get { return BasicResources.UnitLocationImport; } }
        public override string Name { get { return Resources.ImportWorkspaceName; } }
        public override Uri PreviewImage { get { return new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconFileImport.png"); } }
        public override IDeviceState CurrentState
        {
            get
            {
                // A state object is resolved from the container on each read and set to Ready
                // before it is returned.
                var state = _container.Resolve<IDeviceState>();
                state.State = DeviceState.Ready;
                return state;
            }
        }

        public override bool CheckAvailability(IOrderModel orderModel)
        {
            return true;
        }

        public override void DoScan(IOrderModel orderModel, IPatientModel patientModel)
        {
            // Both arguments go unused, and the select-files model is resolved from the container
            // at each call.
            _container.Resolve<ISelectFilesModel>().OpenDialog();
        }

        public override int GetRequiredSpace(string logicalName)
        {
            return 0;
        }

        public override System.Collections.Generic.IList<IMediaBaseDescriptorModel> GetSupportedMedia()
        {
            return new IMediaBaseDescriptorModel[] { };
        }
    }
}
