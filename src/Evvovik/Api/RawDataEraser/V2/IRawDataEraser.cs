/*
 * An eraser reports its categories and erases by per-category parameters.
 */
using System.Collections.Generic;

namespace Evvovik.Api.RawDataEraser.V2 {
    public interface IRawDataEraser {
        void Erase(IList<CategoryEraseParameters> parameters);
        EraserDescription GetDescription();
    }
}
