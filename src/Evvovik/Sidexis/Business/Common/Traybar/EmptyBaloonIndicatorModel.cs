/*
 * An IBalloonIndicatorModel with no members beyond an empty constructor.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Business.Common.Traybar {

    public class EmptyBaloonIndicatorModel : IBalloonIndicatorModel {
        public EmptyBaloonIndicatorModel() {
        }
    }
}
