/*
 * Carries one window message code and its two integer parameters; all three stay settable after
 * the constructor fills them.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    public class RemoteControlWindowMessage
    {
        public RemoteControlWindowMessage(uint msg, int wparam, int lparam)
        {
            Msg = msg;
            WParam = wparam;
            LParam = lparam;
        }

        public uint Msg { get; set; }

        public int WParam { get; set; }

        public int LParam { get; set; }
    }
}
