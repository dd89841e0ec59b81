/*
 * Carries the automatic erasing schedule over WCF: an interval, a day within it, and an hour and
 * minute. A new instance starts at interval Never and 23:00.
 */
using System.Runtime.Serialization;

namespace Evvovik.RawDataEraser.ServiceContracts
{
    [DataContract]
    public class ActivationSettingsDatagram
    {
        /// <summary>
        /// DataContractSerializer skips constructors when deserializing, so these defaults only
        /// fill objects created in code.
        /// </summary>
        public ActivationSettingsDatagram()
        {
            DeletionInterval = DeletionInterval.Never;
            DayOfInterval = 1;//per default monday, for weekly schedule
            TimeOfDayHour = 23;//at 11pm
            TimeOfDayMinute = 0;//zero minutes
        }

        [DataMember]
        public DeletionInterval DeletionInterval { get; set; }
        
        [DataMember]
        public short DayOfInterval { get; set; }
        
        [DataMember]
        public short TimeOfDayHour { get; set; }

        [DataMember]
        public short TimeOfDayMinute { get; set; }
    }
}
