/*
 * Queries WMI for every Win32_VideoController entry and wraps each returned object in a
 * GraphicCardInfo, running a new query on each read of the property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace VelnoLin.Tools
{
    /// <summary>
    /// Provides <see cref="GraphicCardInfo"/> for installed graphic cards
    /// </summary>
    public class GraphicCardInfoProvider
    {
        public static List<GraphicCardInfo> AllGraphicCardInfos
        {
            get
            {
                // ToList runs inside both using blocks, so enumeration finishes before the
                // collection and searcher are disposed.
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController"))
                using (var mos = searcher.Get())
                    return mos.Cast<ManagementBaseObject>().Select(mo => new GraphicCardInfo(mo)).ToList();
            }
        }
    }
}
