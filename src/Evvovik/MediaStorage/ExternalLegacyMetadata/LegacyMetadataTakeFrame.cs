/*
 * Carries the legacy metadata of one take frame: scalar settings such as name, title, rotation and
 * flags, plus a property list that the constructor starts empty.
 */
using System.Collections.Generic;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    public class LegacyMetadataTakeFrame
    {

        public LegacyMetadataTakeFrame()
        {
            Properties = new List<LegacyMetadataProperty>();
        }

        public string Appearance { get; set; }

        public int ID { get; set; }

        public bool ImageDisplayMaximized { get; set; }

        public bool Modified { get; set; }

        public string Name { get; set; }

        public List<LegacyMetadataProperty> Properties { get; set; }

        public string Reason { get; set; }

        public string Regio { get; set; }

        public double Rotation { get; set; }

        /// <summary>
        /// This is an int rather than a bool, so it can hold values other than zero and one.
        /// </summary>
        public int RulerVisible { get; set; }

        public string Title { get; set; }

        public int TitleHeight { get; set; }

        public string Type { get; set; }
        public string Guid { get; set; }
        public bool IsActiveTakeFrame { get; set; }
    }
}
