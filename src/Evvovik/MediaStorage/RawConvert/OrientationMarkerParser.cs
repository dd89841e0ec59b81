/*
 * Derives orientation marker strings from the take type, region, image width and program id. Each
 * marker is created with the given burned-in flag. The result is a new list on every call; it is
 * empty for a null or empty type and for any case no branch matches. "XS" places three markers
 * across the image width according to the program id group. "XI", "XP" and "XC" pick a single
 * marker from the region. Any other type starting with 'V' gets one fixed marker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Business.MediaManagement.Acquisition;

namespace Evvovik.MediaStorage.RawConvert
{
    public static class OrientationMarkerParser
    {
        public static IList<OrientationMarker> Parse(int programId, ushort? imageWidth, string regio, string type, bool isBurnedIn)
        {
            var orientationMarker = new List<OrientationMarker>();
            if (String.IsNullOrEmpty(type))
            {
                return orientationMarker;
            }

            if (type == "XS")
            {
                // Without an image width no "XS" markers are built. Program ids outside 17–26 also
                // fall through the switch and give an empty list.
                if (imageWidth.HasValue)
                {
                    switch (programId)
                    {
                        case 17:
                        case 19:
                        case 21:
                        case 23:
                            // The markers sit at x = 0, width/3 + 1 and width·2/3 + 1, using
                            // integer division. Example: a width of 900 gives 0, 301 and 601. The
                            // ushort width is widened to int, so width·2 cannot overflow.
                            orientationMarker = new List<OrientationMarker>()
                            {
                                new OrientationMarker("0:7=RR", isBurnedIn),
                                new OrientationMarker((imageWidth.Value / 3 + 1).ToString(CultureInfo.InvariantCulture) + ":7=RR", isBurnedIn),
                                new OrientationMarker((imageWidth.Value * 2 / 3 + 1).ToString(CultureInfo.InvariantCulture) + ":7=LL", isBurnedIn)
                            };
                            break;
                        case 18:
                        case 20:
                        case 22:
                        case 24:
                            orientationMarker = new List<OrientationMarker>()
                            {
                                new OrientationMarker("0:7=RR", isBurnedIn),
                                new OrientationMarker((imageWidth.Value / 3 + 1).ToString(CultureInfo.InvariantCulture) + ":7=LL", isBurnedIn),
                                new OrientationMarker((imageWidth.Value * 2 / 3 + 1).ToString(CultureInfo.InvariantCulture) + ":7=LL", isBurnedIn)
                            };
                            break;
                        case 25:
                        case 26:
                            orientationMarker = new List<OrientationMarker>()
                            {
                                new OrientationMarker("0:7=RR", isBurnedIn),
                                new OrientationMarker((imageWidth.Value / 3 + 1).ToString(CultureInfo.InvariantCulture) + ":7=RL", isBurnedIn),
                                new OrientationMarker((imageWidth.Value * 2 / 3 + 1).ToString(CultureInfo.InvariantCulture) + ":7=LL", isBurnedIn)
                            };
                            break;
                    }
                }
            }
            else if (type == "XI")
            {
                // Only the first character of the region decides the marker: 2, 3, 6 or 7 give
                // "0:9=L"; 1, 4, 5 or 8 give "0:9=R". Any other first character, or a null region,
                // gives no marker.
                if (regio != null)
                {
                    if (regio.StartsWith("2") || regio.StartsWith("3") || regio.StartsWith("6") || regio.StartsWith("7"))
                    {
                        orientationMarker = new List<OrientationMarker>() { new OrientationMarker("0:9=L", isBurnedIn) };
                    }
                    else if (regio.StartsWith("1") || regio.StartsWith("4") || regio.StartsWith("5") || regio.StartsWith("8"))
                    {
                        orientationMarker = new List<OrientationMarker>() { new OrientationMarker("0:9=R", isBurnedIn) };
                    }
                }
            }
            else if (type == "XP")
            {
                // Only a region of exactly two spaces gives no marker. "15" gives "0:7=R", and
                // every other value, including null, gives "0:9=L".
                if (regio != "  ")
                {
                    if (regio == "15")
                    {
                        orientationMarker = new List<OrientationMarker>() { new OrientationMarker("0:7=R", isBurnedIn) };
                    }
                    else
                    {
                        orientationMarker = new List<OrientationMarker>() { new OrientationMarker("0:9=L", isBurnedIn) };
                    }
                }
            }
            else if (type == "XC")
            {
                // Only the regions "01" and "02" produce a marker; any other region leaves the
                // list empty.
                if (regio == "01")
                {
                    orientationMarker = new List<OrientationMarker>() { new OrientationMarker("0:9=L", isBurnedIn) };
                }
                else if (regio == "02")
                {
                    orientationMarker = new List<OrientationMarker>() { new OrientationMarker("0:7=L", isBurnedIn) };
                }
            }
            else if (type[0] == 'V')
            {
                orientationMarker = new List<OrientationMarker>() { new OrientationMarker("0:9=R", isBurnedIn) };
            }
            return orientationMarker;
        }
    }
}
