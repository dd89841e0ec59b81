/*
 * Bundles an index event with the directory it concerns and a depth.
 */
namespace VelnoLin.Business.Model.ExternalMetaData
{
    internal class ScanAction
    {
        public IndexEvent Event { get; set; }
        public string Directory { get; set; }
        public int Depth { get; set; }
    }
}
