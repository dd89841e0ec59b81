using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Quatato.Utilities;

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    /// <summary>
    /// The visualization settings of a frame view's scene: brightness, contrast, gamma, inversion and pseudo
    /// colours, whose changes the managers pass on to their scene models (<see cref="OnBCGIPChanged"/>), and the
    /// view filters, which the scene models apply to the image they generate (<see cref="ApplyFilter"/>).
    /// </summary>
    public abstract class VisuManager
    {
        private double _brightness;
        private double _contrast;
        private double _gamma = 1;
        private bool _applyInversion;
        private bool _applyPseudoColors;
        private IReadOnlyList<IFilterChainElement> _filters = new IFilterChainElement[0];

        public double Brightness
        {
            get => _brightness;
            set => SetBCGIP(ref _brightness, value);
        }

        public double Contrast
        {
            get => _contrast;
            set => SetBCGIP(ref _contrast, value);
        }

        public double Gamma
        {
            get => _gamma;
            set => SetBCGIP(ref _gamma, value);
        }

        public bool ApplyInversion
        {
            get => _applyInversion;
            set => SetBCGIP(ref _applyInversion, value);
        }

        public bool ApplyPseudoColors
        {
            get => _applyPseudoColors;
            set => SetBCGIP(ref _applyPseudoColors, value);
        }

        /// <summary>
        /// The view filters of the frame, in their order.
        /// </summary>
        public IReadOnlyList<IFilterChainElement> Filters => _filters;

        public void UpdateFilters(IEnumerable<IFilterChainElement> filters)
        {
            _filters = filters?.ToList() ?? new List<IFilterChainElement>();
            OnFiltersUpdated();
        }

        /// <summary>
        /// Runs the active view filters, in their order, on the image data in place.
        /// </summary>
        protected void ApplyFilter(QuatatoFilterData data)
        {
            var filterData = new FilterData2D
            {
                Data = data.DataPtr,
                Width = (uint)data.Width,
                Height = (uint)data.Height,
                Stride = (uint)data.Stride,
                Format = data.Format.ToPixelColorFormat(),
                MaxGrayValue = data.MaxValue
            };

            foreach (var element in _filters.Where(element => element.IsActive && element.Filter != null))
            {
                element.Filter.SetInput(filterData);
                element.Filter.SetOutput(filterData);
                element.Filter.Apply();
            }
        }

        protected virtual void OnFiltersUpdated()
        {
        }

        protected abstract void OnBCGIPChanged();

        private void SetBCGIP<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            OnBCGIPChanged();
        }
    }
}
