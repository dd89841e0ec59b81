/*
 * Extends the reconstruction result with manual dose readings, visual inspection flags, the test
 * body serial number, and flags that mark monthly or yearly constancy tests.
 */
using System.Xml.Serialization;

namespace Evvovik.Acquisition.Common.Defines
{
    public class QualityCheckDIN6868Result : QualityCheckDIN6868RecoResult
    {
        public double DoseMeasurementAcceptance1; // dose constancy 1
        public double DoseMeasurementAcceptance2; // dose constancy 2
        public double DoseMeasurementAcceptance3; // dose constancy 3
        public double DoseMeasurementConstancy; // dose for annual/monthly constancy
        public bool ArtefactVisible;
        public bool DiaphragmEdgeVisible;
        public string SerialNoTestBody;
        public bool DiaphragmControlChecked;
        public bool IsMonthlyConstancyTest = false;
        public bool IsYearlyConstancyTest = false;

        public QualityCheckDIN6868Result()
        {
        }

        /// <summary>
        /// The fields added here keep their defaults of 0, false and null, because only the base
        /// part is copied.
        /// </summary>
        public QualityCheckDIN6868Result(QualityCheckDIN6868RecoResult copyFrom) : base(copyFrom)
        {
        }
    }
}
