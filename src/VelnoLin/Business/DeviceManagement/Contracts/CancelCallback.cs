namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// Method to be passed to <see cref="IDeviceModelEx.DoScanWithCallbacks"/>
    /// </summary>
    /// <param name="orderModel">The order for which <see cref="IDeviceModelEx.DoScanWithCallbacks"/> was called.</param>
    /// <seealso cref="IDeviceModelEx.DoScanWithCallbacks"/>
    public delegate void CancelCallback(OrderManagement.Contracts.IOrderModel orderModel);
}
