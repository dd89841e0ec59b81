/*
 * Collects a data source's layouts, keeping single-item layouts and wrap-panel layouts in two
 * separate lists.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class DataViews : IDataViews
    {
        public IList<ISingleItemLayout> SingleItemLayouts { get; set; }
        public IList<IWrapPanelLayout> WrapPanelLayouts { get; set; }
    }
}
