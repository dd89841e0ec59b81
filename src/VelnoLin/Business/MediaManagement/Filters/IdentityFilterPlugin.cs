using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;

namespace VelnoLin.Business.MediaManagement.Filters
{
    /// <summary>
    /// The data filter of a raster image that has none: its source is the image as it was recorded.
    /// </summary>
    public sealed class IdentityFilterPlugin : IFenterixDataFilterPlugin
    {
        public static IdentityFilterPlugin Instance { get; } = new IdentityFilterPlugin();

        private IdentityFilterPlugin()
        {
        }

        public IFilteredRasterImageSource BuildFilterableImageSource(IRasterImageModelInternal model)
        {
            return new IdentityRasterImageSource(model);
        }

        public sealed class IdentityRasterImageSource : IFilteredRasterImageSource
        {
            private readonly IRasterImageModelInternal _model;

            internal IdentityRasterImageSource(IRasterImageModelInternal model)
            {
                _model = model;
            }

            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

            public event Action RasterImageChanged { add { } remove { } }

            public IFenterixRasterImage RasterImage => _model.DefaultRasterImage;

            public IRasterImageModel ParentModel => _model;

            public string DataFilterParameters => string.Empty;

            public IDataFilterDescription DataFilter { get; } = new IdentityDescription();

            public MetaType FilterParameters => null;

            public bool CanConfigureExternally => false;

            public void UpdateDataFilterParameters(string dataFilterParameters)
            {
            }

            public void ConfigureExternally()
            {
            }

            public void Apply()
            {
            }
        }

        private sealed class IdentityDescription : IDataFilterDescription
        {
            public Func<string> Name { get; } = () => nameof(IdentityFilterPlugin);

            public string FilterParameters => string.Empty;
        }
    }
}
