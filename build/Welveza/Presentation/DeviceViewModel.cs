using ig2VLpJ25LLn0ChEBO;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Presentation.DeviceManagement;
using WELVEZA.Business;
using Startup;
using System.Windows.Input;

namespace WELVEZA.Presentation
{
  public partial class DeviceViewModel : DeviceViewModelBase<IDeviceModel>
  {
    /// <summary>
    /// Returns the bf field unchanged; it stays null until something assigns it.
    /// </summary>
    public ICommand SelectCommand
    {
      get
      {
        return this.bf;
      }
    }

    /// <summary>
    /// Passes the model's nullable count through unchanged, so null means the model reports no
    /// count.
    /// </summary>
    public int? ItemCount
    {
      get
      {
        return base.Model.ItemCount;
      }
    }

    /// <summary>
    /// Runs once, before the first access to any static member of DeviceViewModel.
    /// </summary>
    static DeviceViewModel()
    {
      DeviceViewModel.InitializeStatics();
    }

    internal static void Initialize()
    {
      Bootstrapper.Initialize();
    }

    internal static bool IsInstanceNull()
    {
      return object.ReferenceEquals((object) DeviceViewModel.Instance, (object) null);
    }

    internal static DeviceViewModel GetInstance()
    {
      return DeviceViewModel.Instance;
    }

    internal static void InitializeStatics()
    {
      ViewHost.rA4BaTMo03();
    }

    private sealed partial class ScanHandler
    {
      /// <summary>
      /// InitializeCore runs first; InitializeHost calls Bootstrapper.Initialize, which has an
      /// empty body.
      /// </summary>
      public ScanHandler()
      {
        ScanHandler.InitializeCore();
        ScanHandler.InitializeHost();
      }

      /// <summary>
      /// Both parentModel and deviceModel must be set before a scan is requested, or the casts in
      /// RequestScan fail.
      /// </summary>
      internal void OnScanRequested(object sender)
      {
        ScanHandler.RequestScan((object) this.parentModel, (object) this.deviceModel);
      }

      static ScanHandler()
      {
        DeviceViewModel.ScanHandler.InitializeLoader();
      }

      internal static void InitializeCore()
      {
        ViewHost.gh9BSe8UJO();
      }

      internal static void InitializeHost()
      {
        Bootstrapper.Initialize();
      }

      internal static bool IsInstanceNull()
      {
        return object.ReferenceEquals((object) DeviceViewModel.ScanHandler.Instance, (object) null);
      }

      internal static DeviceViewModel.ScanHandler GetInstance()
      {
        return DeviceViewModel.ScanHandler.Instance;
      }

      /// <summary>
      /// An argument of the wrong type throws InvalidCastException before DoScan is reached.
      /// </summary>
      internal static void RequestScan(object model, object device)
      {
        ((WelvezaModel) model).DoScan((IDeviceModel) device);
      }

      internal static void InitializeLoader()
      {
        ViewHost.rA4BaTMo03();
      }
    }
  }
}
