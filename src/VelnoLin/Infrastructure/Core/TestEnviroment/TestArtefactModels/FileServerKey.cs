/*
 * Holds whether a file server entry is the default, its name and its location, all set only by the
 * constructor.
 */
namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestArtefactModels
{
    public class FileServerKey
    {
        public FileServerKey(bool isDefault, string name, Location location)
        {
            IsDefault = isDefault;
            // Stored unchecked, so a null or empty name passes through.
            Name = name;
            Location = location;
        }

        #region Properties
        public bool IsDefault { get; private set; }
        public string Name { get; private set; }
        public Location Location { get; private set; }
        #endregion
    }
}
