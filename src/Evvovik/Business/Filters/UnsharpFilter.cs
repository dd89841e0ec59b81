/*
 * Wraps a native unsharp-mask (sharpening) routine with four integer settings: two radii, an
 * amount and a threshold. The settings come from an UnsharpFilterParameters object through the
 * second constructor. They are also listed in the version 1 mapping, so they are mapped along with
 * the type. Apply checks and aligns the input and output models, then passes the settings with the
 * buffer to the Gray8 or Gray16 routine of FilterWrapper.ManagedFilter.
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
    /// Represents an unsharp filter
    /// </summary>
    public sealed class UnsharpFilter : FilterBase<IFilterData2D>
    {
        private static void DefineMapV1()
        {
            // Unlike the other filters, this mapping lists the four settings as properties in
            // addition to the version 1 type-name string.
            Mapper.DefineMap<UnsharpFilter>(1, "Evvovik.Business.Filters.UnsharpFilter", true)
                .Prop(i => i.Amount)
                .Prop(i => i.Radius1)
                .Prop(i => i.Radius2)
                .Prop(i => i.Threshold);
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="UnsharpFilter"/> class.
        /// </summary>
        public UnsharpFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_Sharpen);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnsharpFilter"/> class using a given parameter object
        /// </summary>
        public UnsharpFilter(UnsharpFilterParameters parameters) : this()
        {
            // Settings are copied after the parameterless constructor has set the display name;
            // that constructor on its own leaves all four settings at 0.
            Radius1 = parameters.Radius1;
            Radius2 = parameters.Radius2;
            Amount = parameters.Amount;
            Threshold = parameters.Threshold;
        }

        /// <inheritdoc />
        public override bool IsEqualTo(IFenterixViewFilter other)
        {
            var otherFilter = other as UnsharpFilter;
            if (otherFilter == null)
            {
                return false;
            }

            // Two unsharp filters are equal only when all four settings match, for example radii 2
            // and 5, amount 80 and threshold 3 on both; null or another type yields false.
            return Radius1 == otherFilter.Radius1 &&
                   Radius2 == otherFilter.Radius2 &&
                   Amount == otherFilter.Amount &&
                   Threshold == otherFilter.Threshold;
        }

        private int Radius1 { get; set; }

        private int Radius2 { get; set; }

        private int Amount { get; set; }

        private int Threshold { get; set; }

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

            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:
                    // The Gray8 call passes a fixed 255 as the maximum gray value, while the
                    // Gray16 call uses OutputModel.MaxGrayValue.
                    FilterWrapper.ManagedFilter.ApplyUnsharpToGray8(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride, 255, Radius1, Radius2, Amount, Threshold);
                    break;
                case PixelColorFormat.Gray16:
                    FilterWrapper.ManagedFilter.ApplyUnsharpToGray16(OutputModel.Data, OutputModel.Width,
                        OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue, Radius1, Radius2, Amount,
                        Threshold);
                    break;
            }
        }
    }
}
