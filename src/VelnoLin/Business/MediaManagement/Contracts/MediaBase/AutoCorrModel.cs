/*
 * Read-only settings record whose properties can only be set by its constructors. The
 * parameterless constructor leaves every reference and nullable property null and the version at
 * 0.
 */
using VelnoLin.Tools.Extensions;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public class AutoCorrModel
    {
        #region Constructors

        public AutoCorrModel()
        {
            this.AutoCal = null;
            this.Binning = null;
            this.ControlFlag = null;
            this.FilterParam = null;
            this.LutParam = null;
            this.Version = 0;
            this.XGAutoCor = null;
        }

        public AutoCorrModel(int version, int[] binning, string controlFlag, string filterParam,
                             string lutParam, double? autoCal, string xgAutoCor)
        {
            // An autoCal value that AlmostEqual judges equal to zero is stored as null, so zero
            // and no value look the same to readers; for example 0.0 becomes null and 1.5 stays
            // 1.5.
            this.AutoCal = (autoCal.HasValue && !autoCal.Value.AlmostEqual(0.0f)) ? autoCal : (double?)null;
            this.Binning = binning;
            this.ControlFlag = controlFlag;
            this.FilterParam = filterParam;
            this.LutParam = lutParam;
            this.Version = version;
            this.XGAutoCor = xgAutoCor;
        }

        #endregion

        #region Properties

        public int Version { get; private set; }
        public int[] Binning { get; private set; }
        public string ControlFlag { get; private set; }
        public string LutParam { get; private set; }
        public string FilterParam { get; private set; }
        public double? AutoCal { get; private set; }
        public string XGAutoCor { get; private set; }

        #endregion
    }
}
