using System;
using System.Globalization;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Acquisition
{
    /// <summary>
    /// Represents the orientation marker.
    /// </summary>
    public class OrientationMarker : IOrientationMarker
    {
        /// <summary>
        /// The default constructor places the marker at bottom center with zero offset and an empty
        /// mark.
        /// </summary>
        private bool _isBurnedIn;
        private Vector _offset;
        private Alignment2D _logicalPosition;
        private string _lrMark;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrientationMarker"/> class.
        /// </summary>
        public OrientationMarker()
        {
            _logicalPosition = Alignment2D.BottomCenter;
            _offset = new Vector();
            _lrMark = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OrientationMarker"/> class.
        /// </summary>
        /// <param name="orientationMarkerString">
        /// The orientation marker configuration in human form.
        /// </param>
        /// <param name="isBurnedIn">
        /// True, if the marker is marked as burned in.
        /// </param>
        public OrientationMarker(string orientationMarkerString, bool isBurnedIn)
        {
            // Set before parsing, but a failed parse throws, so no half-built marker reaches the
            // caller.
            IsBurnedIn = isBurnedIn;

            if (!Parse(orientationMarkerString))
            {
                throw new FenterixInvalidDataException(
                    $"Orientation Marker String {orientationMarkerString} could not be parsed.");
            }
        }

        /// <inheritdoc/>
        public bool IsBurnedIn
        {
            get => _isBurnedIn;
            set => _isBurnedIn = value;
        }

        /// <inheritdoc/>
        public Vector Offset
        {
            get => _offset;
            set => _offset = value;
        }

        /// <inheritdoc/>
        public Alignment2D LogicalPosition
        {
            get => _logicalPosition;
            set => _logicalPosition = value;
        }

        /// <inheritdoc/>
        public string LRMark
        {
            get => _lrMark;
            set => _lrMark = value;
        }

        /// <summary>
        /// Parses the specified orientation marker string.
        /// </summary>
        /// <param name="orientationMarkerString">
        /// The orientation marker string.
        /// </param>
        /// <returns>
        /// True, if parsing was successful.
        /// </returns>
        private bool Parse(string orientationMarkerString)
        {
            // Expected form is "offset:Position=Mark", for example "12:TopLeft=R" gives offset
            // (12, 0), TopLeft and mark "R".
            var parts = orientationMarkerString.Split(':');
            // More than one colon or none fails; a colon inside the mark is therefore not allowed.
            if (parts.Length != 2)
            {
                return false;
            }

            var info = parts[1].Split('=');
            if (info.Length != 2)
            {
                return false;
            }

            // The offset must be a non-negative integer in invariant culture; a sign other than a
            // leading plus, or a decimal point, fails.
            if (!uint.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var offset))
            {
                return false;
            }

            // Position names are matched case-sensitively against Alignment2D; a number string
            // also parses as an enum value.
            if (!Enum.TryParse(info[0], out Alignment2D pos))
            {
                return false;
            }

            // Properties are assigned only after all checks pass, so a failed parse changes
            // nothing.
            LogicalPosition = pos;
            // Only a horizontal offset is carried by the string; the vertical part is always zero.
            Offset = new Vector(offset, 0);
            // The mark may be empty, as in "5:BottomCenter=".
            LRMark = info[1];

            return true;
        }
    }
}
