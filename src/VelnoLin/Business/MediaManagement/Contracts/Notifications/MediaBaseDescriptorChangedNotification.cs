/*
 * Immutable payload naming a changed media base descriptor and the station that sent the change;
 * both values are set only in the constructor.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Notifications
{
    public class MediaBaseDescriptorChangedNotification
    {

        public MediaBaseDescriptorChangedNotification(string descriptorLogicalName, string sendingStationName)
        {
            DescriptorLogicalName = descriptorLogicalName;
            SendingStationName = sendingStationName;
        }

        public string DescriptorLogicalName { get; }
        public string SendingStationName { get; }
    }
}
