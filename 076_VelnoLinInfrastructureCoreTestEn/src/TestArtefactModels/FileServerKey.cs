using VelnoLin.Infrastructure.Core.Configuration.Sections;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels
{
    /// <summary>
    /// Key that identifies one set of file server settings; values are set only inside this class.
    /// </summary>
    public class FileServerKey
    {
        #region Properties
        public bool IsDefault { get; private set; }
        public string Name { get; private set; }
        public Location Location { get; private set; }
        #endregion
    }
}
