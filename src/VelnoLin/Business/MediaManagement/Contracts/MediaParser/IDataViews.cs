/*
 * Template node holding a data source's layouts as two lists: single-item layouts and wrap-panel
 * layouts.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface IDataViews
    {
        IList<ISingleItemLayout> SingleItemLayouts { get; set; }

        IList<IWrapPanelLayout> WrapPanelLayouts { get; set; }
    }
}
