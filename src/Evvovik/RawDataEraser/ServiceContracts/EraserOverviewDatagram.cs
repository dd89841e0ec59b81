/*
 * Bundles what GetCurrentSettings returns and UpdateSettings takes: one activation schedule and
 * the list of erasers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evvovik.RawDataEraser.ServiceContracts
{
    [DataContract]
    public class EraserOverviewDatagram
    {
        /// <summary>
        /// A new object starts with the default schedule and an empty list, but deserialized
        /// objects bypass this constructor.
        /// </summary>
        public EraserOverviewDatagram()
        {
            this.ActivationSettings = new ActivationSettingsDatagram();
            this.EraserSettings = new List<EraserDatagram>();
        }

        [DataMember]
        public ActivationSettingsDatagram ActivationSettings { get; set; }
        
        [DataMember]
        public List<EraserDatagram> EraserSettings { get; set; }
    }
}
