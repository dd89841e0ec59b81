using System;

namespace VelnoLin.Data.Notifications.Dto.V1.NotificationEnums
{
    /// <summary>
    /// Where a changed configuration is stored.
    /// </summary>
    public enum ConfigurationStorageType
    {
        Global,
        Station,
        User,
        Site,
        Device,
        UserProfile,
        WoundCall,
        Other
    }

    /// <summary>
    /// Which part of a medium's information changed. A change of the dose area product (the one
    /// change that is told this way) concerns only the clients' local view: LocalOnly.
    /// </summary>
    public enum MediaInfoChangeType
    {
        LocalOnly
    }

    /// <summary>
    /// The information of a medium that a MediaChangedNotification compares.
    /// </summary>
    public class MediaInfoDto : IEquatable<MediaInfoDto>
    {
        public MediaInfoDto(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool Equals(MediaInfoDto other) => other != null && Name == other.Name;

        public override bool Equals(object obj) => Equals(obj as MediaInfoDto);

        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
    }
}
