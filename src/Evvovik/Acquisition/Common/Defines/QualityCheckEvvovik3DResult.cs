namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Class to handle the Evvovik 3D QualityCheck result
    /// </summary>
    public class QualityCheckEvvovik3DResult : QualityCheckEvvovik3DRecoResult
    {

        /// <summary>
        /// True if some artefact in the tomogram was detected
        /// </summary>
        public bool ArtefactVisible;

        /// <summary>
        /// True if the diaphragm edge is visible in the tomogram
        /// </summary>
        public bool DiaphragmEdgeVisible;

        /// <summary>
        /// Serial number of the used phantom
        /// </summary>
        public string SerialNoTestBody;
        
        /// <summary>
        /// Inherited constructors
        /// </summary>
        public QualityCheckEvvovik3DResult()
        {
        }

        /// <summary>
        /// Inherited constructors
        /// </summary>
        public QualityCheckEvvovik3DResult(QualityCheckEvvovik3DRecoResult copyFrom)
            : base(copyFrom)
        {
        }
    }

}
