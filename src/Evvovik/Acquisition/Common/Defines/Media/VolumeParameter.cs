using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines.Media
{
	/// <summary>
	///     Contains parameter for volumetric-data.
	/// </summary>
	[Serializable]
	[XmlRoot(ElementName = "VolumeParameter")]
	public class VolumeParameter : IVolumeParameter
	{
		#region version

		/// <summary>
		///     Actual version of the VolumeParameter
		///     (0: Initial version)
		///     (1: Added missing serialization attributes)
		/// </summary>
		[XmlAttribute]
		public const int VOLUMEPARAMETER_VERSION = 1;

		#endregion

		#region fields

		/// <summary>
		/// Sizes start at -1, which the setters accept only as this marker, so a negative size marks a volume
		/// whose dimensions were never set.
		/// </summary>
		private int _volSizeX = -1;
		private int _volSizeY = -1;
		private int _volSizeZ = -1;
		/// <summary>
		/// Voxel sizes are in microns, so the default of 250.0 means 0.25 mm per voxel.
		/// </summary>
		private double _voxelSizeX = 250.0;
		private double _voxelSizeY = 250.0;
		private double _voxelSizeZ = 250.0;
		/// <summary>
		/// Origin is kept in homogeneous form {x, y, z, w}, and w stays 1.0 after any assignment
		/// through the setter.
		/// </summary>
		private double[] _origin = { 0.0, 0.0, 0.0, 1.0 };
		private int _complete = -1;

		#endregion fields

		#region construction

		/// <summary>
		///     Constructor for VolumeParameter.
		///     Intializes all properties with their default values.
		/// </summary>
		public VolumeParameter()
		{
			_volSizeX = -1;
			_volSizeY = -1;
			_volSizeZ = -1;
			_voxelSizeX = 250.0;
			_voxelSizeY = 250.0;
			_voxelSizeZ = 250.0;
			_origin[0] = 0.0;
			_origin[1] = 0.0;
			_origin[2] = 0.0;
			_origin[3] = 1.0;
			_complete = -1;

			// The deserializing hook is called here too, so any defaults added there also apply to
			// objects built in code.
			SetDefaultValuesForOptionalFields(default(StreamingContext));
		}

		/// <summary>
		///     Creates a deep copy off the specified VolumeParameter object.
		/// </summary>
		/// <param name="rhs">VolumeParameter to copy</param>
		public VolumeParameter(IVolumeParameter rhs)
		{
			_volSizeX = rhs.VolSizeX;
			_volSizeY = rhs.VolSizeY;
			_volSizeZ = rhs.VolSizeZ;
			_voxelSizeX = rhs.VoxelSizeX;
			_voxelSizeY = rhs.VoxelSizeY;
			_voxelSizeZ = rhs.VoxelSizeZ;
			// The values are copied into this instance's own four-element array, so later changes
			// to rhs.Origin do not reach this copy. A source Origin longer than four elements
			// makes CopyTo throw.
			rhs.Origin.CopyTo(_origin, 0);
			_complete = rhs.Complete;
		}

		#endregion construction

		#region properties

		/// <summary>
		///     Size in X direction.
		/// </summary>
		public int VolSizeX
		{
			get
			{
				return _volSizeX;
			}
			set
			{
				if (value >= 0 || value == -1)
				{
					_volSizeX = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException("VolSizeX", value, "Only values >= 0 allowed for volume size");
				}
			}
		}

		/// <summary>
		///     Size in Y direction.
		/// </summary>
		public int VolSizeY
		{
			get
			{
				return _volSizeY;
			}
			set
			{
				if (value >= 0 || value == -1)
				{
					_volSizeY = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException("VolSizeY", value, "Only values >= 0 allowed for volume size");
				}
			}
		}

		/// <summary>
		///     Size in Z direction.
		/// </summary>
		public int VolSizeZ
		{
			get
			{
				return _volSizeZ;
			}
			set
			{
				if (value >= 0 || value == -1)
				{
					_volSizeZ = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException("VolSizeZ", value, "Only values >= 0 allowed for volume size");
				}
			}
		}

		/// <summary>
		///     Voxelsize in X-direction in microns um.
		/// </summary>
		public double VoxelSizeX
		{
			get
			{
				return _voxelSizeX;
			}
			set
			{
				if (value >= 0.0)
				{
					_voxelSizeX = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException("VoxelSizeX", value, "Only values >= 0.0 allowed for voxel size");
				}
			}
		}

		/// <summary>
		///     Voxelsize in Y-direction in microns um.
		/// </summary>
		public double VoxelSizeY
		{
			get
			{
				return _voxelSizeY;
			}
			set
			{
				if (value >= 0.0)
				{
					_voxelSizeY = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException("VoxelSizeY", value, "Only values >= 0.0 allowed for voxel size");
				}
			}
		}

		/// <summary>
		///     Voxelsize in Z-direction in microns um.
		/// </summary>
		public double VoxelSizeZ
		{
			get
			{
				return _voxelSizeZ;
			}
			set
			{
				if (value >= 0.0)
				{
					_voxelSizeZ = value;
				}
				else
				{
					throw new ArgumentOutOfRangeException("VoxelSizeZ", value, "Only values >= 0.0 allowed for voxel size");
				}
			}
		}

		/// <summary>
		///     Origin Coordinates relative to current Sliceposition.
		///     {x, y, z, w}
		/// </summary>
		public double[] Origin
		{
			get
			{
				return _origin;
			}
			set
			{
				// Length 3 is stored as is with w set to 1.0, for example {10, 20, 30} becomes
				// {10, 20, 30, 1}.
				if (value.Length == 3)
				{
					_origin[0] = value[0];
					_origin[1] = value[1];
					_origin[2] = value[2];
					_origin[3] = 1.0;
				}

				// Length 4 is divided by w, for example {20, 40, 60, 2} becomes {10, 20, 30, 1}. A
				// w of 0 gives infinities or NaN rather than an exception.
				if (value.Length == 4)
				{
					var scale = 1.0 / value[3];
					_origin[0] = value[0] * scale;
					_origin[1] = value[1] * scale;
					_origin[2] = value[2] * scale;
					_origin[3] = value[3] * scale;
				}

				// The length is checked after the copies, but the copies only run for lengths 3
				// and 4, so a wrong length throws before anything is stored. A null value throws
				// NullReferenceException at the first Length access.
				if (value.Length < 3 || value.Length > 4)
				{
					throw new ArgumentOutOfRangeException(string.Format("An array of length 3 or 4 is required. Given Array has length {0}", value.Length));
				}
			}
		}

		/// <summary>
		///     Marks the VolumeSlice as incomplete. The value actually represents the slicecount acquired from the scanner.
		///     The actual volume might have continued in another VolumeSlice file.
		/// </summary>
		public int Complete
		{
			get
			{
				return _complete;
			}
			// No range check is made here, so -1 (the default) and any other value are accepted.
			set
			{
				_complete = value;
			}
		}

		#endregion properties

		/// <summary>
		/// This runs before deserialization fills the fields and is also called from the default
		/// constructor.
		/// </summary>
		[OnDeserializing]
		private void SetDefaultValuesForOptionalFields(StreamingContext context)
		{
		}
	}
}
