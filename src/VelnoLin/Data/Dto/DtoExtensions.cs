namespace VelnoLin.Data.Dto
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text;
    using VelnoLin.Tools.Extensions.Media;

    /// <summary>
    /// VelnoLin Type based Extension methods.
    /// </summary>
    public static class DtoExtensions
    {
        /// <summary>
        /// Start condition to limit scanning to FaceScan media of type Surface.
        /// </summary>
        public static Expression<Func<MediaBaseDto, bool>> GetIsFacescanExpression = media => media.Descriptor.LogicalName.Equals("FS.Surface");

        /// <summary>
        /// Gets the full name (Degree - FirstName - Lastname).
        /// </summary>
        /// <param name="userDto">The user dto.</param>
        /// <returns>Te full name.</returns>
        public static string FullName(this UserDto userDto)
        {
            var sb = new StringBuilder();
            sb.Append(userDto.Degree);
            sb.Append(" ");
            sb.Append(userDto.FirstName);
            sb.Append(" ");
            sb.Append(userDto.LastName);
            // Trim removes the padding spaces when Degree or LastName is empty; an empty FirstName
            // still leaves a double space inside.
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Determines whether the media is from a 3D Scanner or another external device and only pictured in the database.
        /// </summary>
        /// <param name="mediaBaseDto">The media dto to test.</param>
        /// <returns>True if external device media data.</returns>
        public static bool IsOutsourced(this MediaBaseDto mediaBaseDto)
        {
            if (!string.IsNullOrEmpty(mediaBaseDto.OutsourcedLocation))
            {
                // A lone "-" counts as no external location, just like null or empty.
                return mediaBaseDto.OutsourcedLocation != "-";
            }

            return false;
        }
        
        /// <summary>
        /// Gets the name of the media file.
        /// </summary>
        /// <param name="mediaBaseDto">The media base dto.</param>
        /// <returns>
        /// The normalized file name.
        /// </returns>
        public static string GetMediaFileName(this MediaBaseDto mediaBaseDto)
        {
            var sb = new StringBuilder();

            // D9 pads the key to at least nine digits, e.g. key 42 gives "000000042_", so names
            // sort by key.
            sb.AppendFormat("{0}_", mediaBaseDto.Key.ToString("D9"));
            // If the category has no defined MediaCategory name, GetName returns null and nothing
            // is appended, leaving the name ending in "_".
            sb.AppendFormat("{0}", Enum.GetName(typeof(MediaCategory), mediaBaseDto.Descriptor.Category));

            return sb.ToString();
        }

        /// <summary>
        /// Builds the snapshot path.
        /// </summary>
        /// <param name="mediaBaseDto">The media base dto.</param>
        /// <returns>Path and file name.</returns>
        public static string BuildSnapshotPath(this MediaBaseDto mediaBaseDto)
        {
            var fileWithExtension = mediaBaseDto.FilePath;
            var fileExtension = Path.GetExtension(fileWithExtension);
            if (!string.IsNullOrEmpty(fileExtension))
            {
                return Path.ChangeExtension(fileWithExtension, ".snapshot.png");
            }

            // Without an extension no snapshot path is built, so callers must handle an empty
            // result.
            return string.Empty;
        }
    }
}
