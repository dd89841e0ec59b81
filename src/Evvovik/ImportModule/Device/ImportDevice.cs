/*
 * Presents file import as a device whose state is always Ready, which needs no media or disk space
 * and accepts any order. Scanning acquires nothing; it only publishes a request on the event
 * aggregator to open the file selection dialog. The constructor subscribes to patient registration
 * and order state events so that bindings re-read CurrentState on the UI thread.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.ImportModule.HelperTypes;
using Evvovik.ImportModule.Resources.Properties;

namespace Evvovik.ImportModule.Device
{
   public class ImportDevice : DeviceModelBase
   {
      private readonly IFenterixContainer _container;

      private IFenterixEventAggregator _eventAggregator;

      public ImportDevice(IFenterixContainer container, IFenterixEventAggregator eventAggregator)
      {
         _container = container;
         // The aggregator is kept because DoScan publishes on it later.
         _eventAggregator = eventAggregator;

         // These handlers ignore the event payload and only raise change notification. The value
         // read back is always Ready, so they exist to prompt bound views to refresh.
         _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(
            (ev) =>
            {
               RaisePropertyChanged(nameof(CurrentState));
            }, FenterixThreadOption.UIThread);

         _eventAggregator.GetEvent<OrderStateChangedEvent>().Subscribe(
            (ev) =>
            {
               RaisePropertyChanged(nameof(CurrentState));
            }, FenterixThreadOption.UIThread);
      }

      public override string Location => BasicResources.UnitLocationImport;

      public override string Name => Resources.Properties.Resources.ImportWorkspaceName;

      public override Uri PreviewImage =>
         new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconFileImport.png");

      public override IDeviceState CurrentState
      {
         get
         {
            // A state object is resolved from the container on every read and set to Ready. Change
            // notifications therefore always produce the same state value.
            IDeviceState state = _container.Resolve<IDeviceState>();
            state.State = DeviceState.Ready;
            return state;
         }
      }

      public override bool CheckAvailability(IOrderModel orderModel)
      {
         // Import does not depend on the order, so every order is accepted.
         return true;
      }

      public override IMediaBaseDescriptorModel GetDefaultMedia()
      {
         // Import has no default medium, so callers get null here.
         return null;
      }

      public override IList<IMediaBaseDescriptorModel> GetSupportedMedia()
      {
         // An empty array, so callers find no supported media and nothing to reserve space for.
         return new IMediaBaseDescriptorModel[] { };
      }

      public override int GetRequiredSpace(string descriptorLogicalName)
      {
         return 0;
      }

      /// <summary>
      /// Scanning does not acquire anything; it opens the file selection with no file already in
      /// the import list and no view to return to.
      /// </summary>
      public override void DoScan(IOrderModel orderModel, IPatientModel patientModel)
      {
         _eventAggregator.GetEvent<RaiseFileSelectionDialogEvent>().Publish(new RaiseFileSelectionDialogEventArgs(
            0,
            null));
      }
   }
}
