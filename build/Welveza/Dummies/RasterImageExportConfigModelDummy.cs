/*
 * A placeholder for the raster image export configuration contract in which every method and
 * property accessor throws NotImplementedException, so it fills the type where an instance is
 * required but any call into it fails at run time.
 */
using System;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;

namespace WELVEZA.Dummies
{
    internal class RasterImageExportConfigModelDummy : IRasterImageExportConfigModel
    {
        /// <summary>
        /// Loading and saving both throw, so no configuration is ever read or written through this
        /// type.
        /// </summary>
        public void LoadConfiguration()
        {
            throw new NotImplementedException();
        }

        public void SaveConfiguration()
        {
            throw new NotImplementedException();
        }

        public string ExportDirectory
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool IncludeRawdataFor2D
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public OutputProfile DefaultOutputProfile
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }
    }
}
