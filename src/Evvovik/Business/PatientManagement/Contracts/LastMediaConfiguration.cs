/*
 * Holds a versionable configuration of threshold entries, each pairing a time period with a color
 * string, identified as LastMediaConfiguration and not relevant for notification.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools;

namespace Evvovik.Business.PatientManagement.Contracts
{
    /// <inheritdoc cref="IVersionableSidexisConfiguration"/>
    public class LastMediaConfiguration : IVersionableSidexisConfiguration
    {
        private List<Threshold> _thresholdList;
        public LastMediaConfiguration()
        {
            // A new instance starts with three default entries, which the ThresholdList setter can
            // replace as a whole.
            _thresholdList = new List<Threshold>(new[]
            {
                new Threshold{Color = "#FFCBF288", TimePeriod = new TimePeriod(0,0,0)},
                new Threshold{Color = "#FFF7D281", TimePeriod = new TimePeriod(0,3,0)},
                new Threshold{Color = "#FFE29898", TimePeriod = new TimePeriod(0,0,1)}
            });
        }

        public List<Threshold> ThresholdList
        {
            // Never returns null: if null was assigned through the setter, the next read stores
            // and returns a new empty list.
            get => _thresholdList ?? (_thresholdList = new List<Threshold>());
            set => _thresholdList = value;
        }

        public string TypeIdentifier => "LastMediaConfiguration";
        public bool IsRelevantForNotification => false;
    }

    public class Threshold
    {
        public TimePeriod TimePeriod { get; set; }
        public string Color { get; set; }
    }
}
