/*
 * Runs a native grayscale routine in place on a 2D image buffer, following the same flow as the
 * other filters here. A mapper hook registers version 1 of its mapping. Apply checks and aligns
 * the input and output models, then picks the Gray8 or Gray16 entry point of
 * FilterWrapper.ManagedFilter. Unlike the others, it passes no maximum gray value, and its display
 * name is a fixed string rather than a resource lookup.
 */
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using System;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a DAK filter
    /// </summary>
    public sealed class DAKFilter : FilterBase<IFilterData2D>
    {
        /// <inheritdoc />
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DAKFilter"/> class.
        /// </summary>
        public DAKFilter()
        {
            FilterParameters = new MetaType(() => "FilterName_DAK");
        }

        /// <inheritdoc />
        public override bool IsEqualTo(IFenterixViewFilter other)
        {
            // With no settings, any DAKFilter equals any other; null or another type yields false.
            return other is DAKFilter;
        }

        /// <inheritdoc />
        public override void Apply()
        {
            var inputData = InputModel.Data;
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }

            // Input geometry is overwritten from the output model and the output format from the
            // input model, so both models describe the same image for the native call.
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:
                    FilterWrapper.ManagedFilter.ApplyDAKToGray8(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride);
                    break;
                case PixelColorFormat.Gray16:
                    FilterWrapper.ManagedFilter.ApplyDAKToGray16(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride);
                    break;
            }
        }

        private static void DefineMapV1()
        {
            Mapper.DefineMap<DAKFilter>(1, "Evvovik.Business.Filters.DAKFilter", true);
        }
    }
}
