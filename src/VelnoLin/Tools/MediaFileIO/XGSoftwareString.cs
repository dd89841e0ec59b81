/*
 * Models a pipe-separated software string of up to eight fields, parsing it in the constructor and
 * rebuilding it with ExportString. Both static Create methods build an instance, one from fixed
 * values and one from an incoming string, then pass it through PrepareForExport to overwrite the
 * state, origin, compression and AO fields before exporting it. The Get methods and
 * ComputedSoftwareVersion only read the parsed fields.
 */
using System.Linq;
namespace VelnoLin.Tools.MediaFileIO
{
	public class XGSoftwareString
	{
		private string logo;

		private string version;

		private string state;

		private string origin;

		private string compression;

		private string compressionParam;

		private string aoState;

		private string label;

		public string Logo
		{
			get
			{
				return logo;
			}
			set
			{
				logo = value;
			}
		}

		public string Version
		{
			get
			{
				return version;
			}
			set
			{
				version = value;
			}
		}

		public string State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		public string Origin
		{
			get
			{
				return origin;
			}
			set
			{
				origin = value;
			}
		}

		public string Compression
		{
			get
			{
				return compression;
			}
			set
			{
				compression = value;
			}
		}

		public string CompressionParam
		{
			get
			{
				return compressionParam;
			}
			set
			{
				compressionParam = value;
			}
		}

		public string AOState
		{
			get
			{
				return aoState;
			}
			set
			{
				aoState = value;
			}
		}

		public string Label
		{
			get
			{
				return label;
			}
			set
			{
				label = value;
			}
		}

		public XGSoftwareString(string softwareString)
			: this()
		{
			if (!softwareString.IsNullOrEmpty())
			{
				// With fewer than two fields, every property stays null. Otherwise missing
				// trailing fields become empty, except Label, which becomes "0". Fields past the
				// eighth are ignored.
				string[] fields = softwareString.Split('|');
				if (fields.Length >= 2)
				{
					Logo = fields[0];
					Version = fields[1];
					State = ((fields.Length > 2) ? fields[2] : string.Empty);
					Origin = ((fields.Length > 3) ? fields[3] : string.Empty);
					Compression = ((fields.Length > 4) ? fields[4] : string.Empty);
					CompressionParam = ((fields.Length > 5) ? fields[5] : string.Empty);
					AOState = ((fields.Length > 6) ? fields[6] : string.Empty);
					Label = ((fields.Length > 7) ? fields[7] : "0");
				}
			}
		}

		public XGSoftwareString()
		{
		}

		public static string CreateSwStringForS4Export(bool? hasLrMarker)
		{
			XGSoftwareString xGSoftwareString = new XGSoftwareString
			{
				Logo = "SIDEXIS",
				Version = "4.3.2",
				Label = "0"
			};
			// wasImport is false here, so Origin always exports as ".".
			PrepareForExport(xGSoftwareString, wasImport: false, hasLrMarker);
			return xGSoftwareString.ExportString();
		}

		public static string CreateSwStringForClassicExport(string softwareString, bool wasImport, bool? hasLrMarker)
		{
			XGSoftwareString xGSoftwareString = new XGSoftwareString(softwareString);
			// For "A|1.0" with wasImport true and hasLrMarker true, the result is
			// "A|1.0|M|I|.|.|0|1".
			PrepareForExport(xGSoftwareString, wasImport, hasLrMarker);
			return xGSoftwareString.ExportString();
		}

		private static void PrepareForExport(XGSoftwareString swString, bool wasImport, bool? hasLrMarker)
		{
			swString.State = "M";
			swString.Origin = (wasImport ? "I" : ".");
			swString.Compression = ".";
			swString.CompressionParam = ".";
			swString.AOState = "0";
			// Only a Label of "0" is replaced, so any other parsed label survives. A null
			// hasLrMarker counts as no marker and gives "0".
			if (swString.Label == "0")
			{
				swString.Label = ((hasLrMarker != true) ? "0" : "1");
			}
		}

		public string ExportString()
		{
			// Null, empty or whitespace fields are written as ".", so no output field is blank.
			return $"{EnsureDot(Logo)}|{EnsureDot(Version)}|{EnsureDot(State)}|{EnsureDot(Origin)}|{EnsureDot(Compression)}|{EnsureDot(CompressionParam)}|{EnsureDot(AOState)}|{EnsureDot(Label)}";
		}

		public bool GetIsJpegCompressed()
		{
			if (string.IsNullOrWhiteSpace(Compression))
			{
				return false;
			}
			// A "." compression counts as JPEG. Any other value must equal JPG or JPEG after
			// ToUpper, which uses the current culture.
			if (!(Compression == "."))
			{
				string upperCompression = Compression.ToUpper();
				if (!(upperCompression == "JPG"))
				{
					return upperCompression == "JPEG";
				}
			}
			return true;
		}

		public bool GetIsInternalImage()
		{
			// Strings prepared by PrepareForExport have State "M", so they never count as
			// internal.
			if (State == "." && Origin == ".")
			{
				return true;
			}
			if (State == "C")
			{
				return Origin == "I";
			}
			return false;
		}

		/// <summary>
		/// The product and version of the acquiring software, e.g. "SIDEXIS 4.3.2"; null when the
		/// string held neither.
		/// </summary>
		public string ComputedSoftwareVersion()
		{
			// Blank entries are dropped, so a null Logo with Version "2" yields "2".
			var parts = new[] { Logo, Version }.Where(it => !string.IsNullOrWhiteSpace(it)).ToArray();
			return parts.Length == 0 ? null : string.Join(" ", parts);
		}

		private static string EnsureDot(string str)
		{
			if (!string.IsNullOrWhiteSpace(str))
			{
				return str;
			}
			return ".";
		}
	}
}
