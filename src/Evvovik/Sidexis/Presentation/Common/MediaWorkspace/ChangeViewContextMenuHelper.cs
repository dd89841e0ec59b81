/*
 * Builds the context menu entries that let a user switch a media frame to another view type. Nine
 * entries fall into three groups: planar slices, the 3D and panorama views, and two cephalometric
 * views. Each entry binds the caller's execute and can-execute delegates to its own view type. The
 * type of the first cephalometric entry is resolved through the injected configuration.
 */
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class ChangeViewContextMenuHelper
    {
        private readonly MFTypeConfiguration _mfTypeConfiguration;

        public ChangeViewContextMenuHelper(MFTypeConfiguration mfTypeConfiguration)
        {
            _mfTypeConfiguration = mfTypeConfiguration;
        }

        public IEnumerable<ContextMenuItem> CreateItems(Action<MFType> execute, Func<MFType, bool> canExecute)
        {
            // One builder holds both delegates, so every entry shares them and differs only in the
            // view type and group index passed to each call.
            var builder = new MFContextItemBuilder(execute, canExecute);
            return new[]
            {
                builder.CreateMenuItem(MFTypes.PlanarSliceAxial, categoryIndex: 1),
                builder.CreateMenuItem(MFTypes.PlanarSliceSagittal, categoryIndex: 1),
                builder.CreateMenuItem(MFTypes.PlanarSliceCoronal, categoryIndex: 1),
                builder.CreateMenuItem(MFTypes.PlanarSliceTSA, categoryIndex: 1),
                builder.CreateMenuItem(MFTypes.PlanarSliceLSA, categoryIndex: 1),
                builder.CreateMenuItem(MFTypes.Perspective3D, categoryIndex: 2),
                builder.CreateMenuItem(MFTypes.Panorama, categoryIndex: 2),
                builder.CreateMenuItem(DetermineCephType(), categoryIndex: 3),
                builder.CreateMenuItem(MFTypes.PlanarCephLateral, categoryIndex: 3)
            };
        }

        /// <summary>
        /// Asks the configuration to resolve the frontal ceph view for volume containers, and
        /// returns the out value without checking the success flag.
        /// </summary>
        private MFType DetermineCephType()
        {
            _mfTypeConfiguration.TryDetermineMFType<IVolumeContainer>(MFTypes.PlanarCephFrontal, out var result);
            return result;
        }

        private class MFContextItemBuilder
        {
            private readonly Action<MFType> _execute;
            private readonly Func<MFType, bool> _canExecute;

            public MFContextItemBuilder(Action<MFType> execute, Func<MFType, bool> canExecute)
            {
                _execute = execute;
                _canExecute = canExecute;
            }

            public ContextMenuItem CreateMenuItem(MFType type, int categoryIndex)
            {
                // The lambdas capture type, so clicking an entry calls execute with that entry's
                // own type, and its enablement is queried per entry each time it is evaluated. The
                // last argument groups entries: categoryIndex 2 yields "changeView2" for both the
                // 3D and the panorama entries.
                return new ContextMenuItem(
                    type.ToTextResource(),
                    type.ToTextResource(),
                    () => _execute(type),
                    () => _canExecute(type),
                    string.Format(MFTypeResources.ContextMenu_Tooltip_ChangeProjection, type.ToTextResource()),
                    type.ToIconUri(),
                    "changeView" + categoryIndex
                );
            }
        }
    }
}
