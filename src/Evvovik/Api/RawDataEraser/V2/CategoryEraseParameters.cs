/*
 * Pairs a data category Guid with a retention period counted in days.
 */
using System;

namespace Evvovik.Api.RawDataEraser.V2 {
    public class CategoryEraseParameters {

        public Guid Guid {
            get;
            set;
        }

        public int EffectiveRetentionPeriodInDays {
            get;
            set;
        }
    }
}
