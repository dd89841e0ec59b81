/*
 * Applies a native low-pass (blur) routine in place to a 2D grayscale buffer. The constructor
 * names the filter through the blur resource string, and the mapper hook registers version 1 of
 * its mapping. Apply validates both models, aligns them and calls the Gray8 or Gray16 routine of
 * FilterWrapper.ManagedFilter. Only the Gray16 path receives a maximum gray value, which is taken
 * from the input model.
 */
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using Evvovik.Filters.Resources.Properties;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a low pass filter
    /// </summary>
    public sealed class LowPassFilter : FilterBase<IFilterData2D>
    {
        /// <inheritdoc />
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LowPassFilter"/> class.
        /// </summary>
        public LowPassFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_Blur);
        }

        /// <inheritdoc />
        public override void Apply()
        {
            var inputData = InputModel.Data;
            // The size check and the shared-buffer check come first, so an invalid model throws
            // before any native code is called.
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }

            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:
                    FilterWrapper.ManagedFilter.ApplyLowPassToGray8(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride);
                    break;
                case PixelColorFormat.Gray16:
                    // Only this 16-bit call passes a maximum gray value, read from the input
                    // model; for Gray8 the native routine receives just the buffer geometry.
                    FilterWrapper.ManagedFilter.ApplyLowPassToGray16(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);
                    break;
            }
        }

        /// <inheritdoc />
        public override bool IsEqualTo(IFenterixViewFilter other)
        {
            var otherFilter = other as LowPassFilter;
            if (otherFilter == null)
            {
                // Equality depends only on type: the filter carries no settings, so any two
                // LowPassFilter instances match.
                return false;
            }

            return true;
        }

        private static void DefineMapV1()
        {
            Mapper.DefineMap<LowPassFilter>(1, "Evvovik.Business.Filters.LowPassFilter", true);
        }
    }
}
