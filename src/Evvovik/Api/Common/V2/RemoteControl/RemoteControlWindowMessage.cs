namespace Evvovik.Api.Common.V2.RemoteControl
{
  public class RemoteControlWindowMessage
  {
    /// <summary>
    /// Keeps a window message as a message ID and two integer parameters.
    /// </summary>
    public RemoteControlWindowMessage(uint msg, int wparam, int lparam)
    {
      this.Msg = msg;
      this.WParam = wparam;
      this.LParam = lparam;
    }

    public uint Msg { get; private set; }
    public int WParam { get; private set; }
    public int LParam { get; private set; }
  }
}
