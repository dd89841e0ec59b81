namespace Evvovik.Quatato.Visualization.DX
{
    /// <summary>
    /// Device Resetting Delegate
    /// </summary>
    public delegate void ResetDeviceEventHandler();
}
