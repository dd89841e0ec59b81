/*
 * Sorts widget views by presentation size first, then by a numeric hint registered per widget id,
 * so widgets without a hint fall to the end of their size group. The constructor seeds hints in
 * steps of 100. AddOrderHint keeps every stored hint distinct by moving a taken value upward, and
 * GetOrderHints exposes the stored pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Contracts.Widgets;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Sidexis.Presentation.Common
{
    /// <summary>
    /// Provides a Sidexis application specific widget ordering.
    /// </summary>
    public class SidexisWidgetOrderRule : ISidexisWidgetOrderRule
    {
        private readonly Dictionary<string, int> _widgetOrders = new Dictionary<string, int>();

        public SidexisWidgetOrderRule()
        {
            // Setting preferred orders
            AddOrderHint(FenterixWidgetIds.RotateQuarterClockwise, 100);
            AddOrderHint(FenterixWidgetIds.RotateQuarterAntiClockwise, 200);
            AddOrderHint(SidexisWidgetIds.ChangeMediaFrameType, 300);
            AddOrderHint(SidexisWidgetIds.TogglePositionGuide, 400);
            AddOrderHint(SidexisWidgetIds.OpenTransferFunctionEditor, 500);
            AddOrderHint(SidexisWidgetIds.OpenPanoramaRegionEditor, 600);
            // 610 puts the grayscale editor between the panorama region editor at 600 and the
            // token writer at 700.
            AddOrderHint(SidexisWidgetIds.OpenGrayscaleEditor, 610);
            AddOrderHint(SidexisWidgetIds.TokenWriter, 700);
            AddOrderHint(SidexisWidgetIds.SingleImagePrint, 800);
            AddOrderHint(SidexisWidgetIds.MultipleImagePrint, 900);
            AddOrderHint(FenterixWidgetIds.MediaFrameInteraction_BrightnessContrastAdjustment, 1000);
            AddOrderHint(FenterixWidgetIds.ResetBrightnessContrast, 1100);
            AddOrderHint(FenterixWidgetIds.MediaFrameInteraction_DensityMeasurement, 1200);
            AddOrderHint(FenterixWidgetIds.MediaFrameInteraction_Clipping3D, 1300);
            AddOrderHint(FenterixWidgetIds.MediaFrameInteraction_AngleMeasurement, 1400);
            AddOrderHint(FenterixWidgetIds.MediaFrameInteraction_DistanceMeasurement, 1500);
            AddOrderHint(FenterixWidgetIds.MediaFrameInteraction_FreeLineDrawing, 1600);
            AddOrderHint(FenterixWidgetIds.MediaFrameInteraction_ReferenceMeasurement, 1700);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddOptimizeContrast, 1800);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddSharpen, 1900);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddLowpass, 2000);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddRelief, 2100);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddNoiseReduction, 2200);
            AddOrderHint(SidexisWidgetIds.ViewFilter_Reset, 2300);
        }

        /// <summary>
        /// The sort is deferred and stable: hints are looked up only when the result is enumerated,
        /// and widgets with equal size and equal hint, such as two without a hint, keep their input
        /// order.
        /// </summary>
        public IOrderedEnumerable<IWidgetView> OrderWidgets(IEnumerable<IWidgetView> widgets)
        {
            return widgets
                .OrderBy(vm => vm.ViewModel.PresentationSize)
                .ThenBy(vm => GetOrderById(vm.ViewModel.Id));
        }

        private int GetOrderById(string id)
        {
            // An unknown id sorts last via int.MaxValue; a null id makes ContainsKey throw
            // ArgumentNullException.
            if (!_widgetOrders.ContainsKey(id))
                return int.MaxValue;

            return _widgetOrders[id];
        }

        public IEnumerable<Tuple<string, int>> GetOrderHints()
        {
            // Lazy over the live dictionary, in its enumeration order rather than sorted by hint;
            // adding a hint while this is being enumerated throws.
            return _widgetOrders.Select(keyValuePair => Tuple.Create(keyValuePair.Key, keyValuePair.Value));
        }

        public int AddOrderHint(string id, int orderHint)
        {
            var tmpOrderHint = orderHint;

            // Rebuilt from the current hints on every call; ToDictionary would throw on a repeated
            // value, which cannot arise because every stored hint passes through the loop below.
            var lookUp = _widgetOrders.Values.ToDictionary(key => key);

            // Example: with 100 and 101 already taken, a request for 100 stores and returns 102.
            while (lookUp.ContainsKey(tmpOrderHint))
            {
                tmpOrderHint++;
            }

            // Throws ArgumentException if the id already has a hint, leaving the stored hints
            // unchanged.
            _widgetOrders.Add(id, tmpOrderHint);

            return tmpOrderHint;
        }
    }
}
