/*
 * Wraps a native contrast-equalization routine as a view filter that works in place on a 2D
 * grayscale buffer. The mapper hook registers version 1 of the type's mapping, and the constructor
 * sets the display name. Apply validates the input and output models, aligns their geometry and
 * dispatches by pixel format to FilterWrapper.ManagedFilter. The filter holds no settings of its
 * own, so every instance compares equal to any other.
 */
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using System;
using Evvovik.Filters.Resources.Properties;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a CLAHE filter, which equalizes contrast.
    /// </summary>
    public sealed class CLAHEFilter : FilterBase<IFilterData2D>
    {
        /// <inheritdoc />
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CLAHEFilter"/> class.
        /// </summary>
        public CLAHEFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_OptimizationContrast);
        }

        /// <inheritdoc />
        public override void Apply()
        {
            var inputData = InputModel.Data;
            // Rejects a zero or negative size before anything touches the buffer, so a 0×N image
            // throws here rather than reaching the native call.
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            // The native routine only receives OutputModel.Data, so it must be the same buffer as
            // the input for the input image to be the one processed.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }

            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            // Formats other than Gray8 and Gray16 match no case, so Apply returns and leaves the
            // buffer unchanged.
            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:
                    FilterWrapper.ManagedFilter.ApplyCLAHEToGray8(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
                    break;
                case PixelColorFormat.Gray16:
                    FilterWrapper.ManagedFilter.ApplyCLAHEToGray16(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
                    break;
            }
        }

        /// <inheritdoc />
        public override bool IsEqualTo(IFenterixViewFilter other)
        {
            var otherFilter = other as CLAHEFilter;
            if (otherFilter == null)
            {
                return false;
            }

            return true;
        }
        
        private static void DefineMapV1()
        {
            Mapper.DefineMap<CLAHEFilter>(1, "Evvovik.Business.Filters.CLAHEFilter", true);
        }
    }
}
