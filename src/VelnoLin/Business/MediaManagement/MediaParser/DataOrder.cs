/*
 * Carries the single time order used by a workspace template.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class DataOrder : IDataOrder
    {
        public ITimeOrder TimeOrder { get; set; }
    }
}
