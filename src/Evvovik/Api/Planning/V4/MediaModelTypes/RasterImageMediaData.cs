using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
	/// <summary>
	/// Contains the binary information of a raster image media.
	/// </summary>
	public class RasterImageMediaData
	{
		private readonly IAcquisitionInfo _acquisitionInfo;

		/// <summary>
		/// All values are stored as given; this class does not check that the buffer length matches
		/// Stride times PixelHeight.
		/// </summary>
		internal RasterImageMediaData(byte[] pixelData, int pixelWidth, int pixelHeight, Size pixelSize, PixelFormat format, int stride,
			double? physicalPixelSizeX, double? physicalPixelSizeY, IAcquisitionInfo acquisitionInfo)
		{
			// The host acquisition object is kept and converted only when GetAcquisitionInfo is
			// called.
			_acquisitionInfo = acquisitionInfo;
			PixelData = pixelData;
			PixelWidth = pixelWidth;
			PixelHeight = pixelHeight;
			PixelSize = pixelSize;
			Format = format;
			Stride = stride;
			PhysicalPixelSizeX = physicalPixelSizeX;
			PhysicalPixelSizeY = physicalPixelSizeY;
		}

		/// <summary>
		/// Gets the pixel data of a media.
		/// </summary>
		public byte[] PixelData { get; }

		/// <summary>
		/// Gets a value indicating the total number of horizontal pixels of the image.
		/// </summary>
		public int PixelWidth { get; }
		
		/// <summary>
		/// Gets a value indicating the total number of vertical pixels of the image.
		/// </summary>
		public int PixelHeight { get; }

		/// <summary>
		/// Gets a value indicating the physical size of the media in image units (pixel) in horizontal and vertical directions.
		/// </summary>
		public Size PixelSize { get; }

		/// <summary>
		/// Gets a value indicating the pixel format type of image media.
		/// </summary>
		public PixelFormat Format { get; }

		/// <summary>
		/// Gets the stride of the media data (in bytes).
		/// </summary>
		public int Stride { get; }

		/// <summary>
		/// Gets a value indicating the physical dimension of a pixel in the image (horizontal direction).
		/// </summary>
		public double? PhysicalPixelSizeX { get; }

		/// <summary>
		/// Gets a value indicating the physical dimension of a pixel in the image (vertical direction).
		/// </summary>
		public double? PhysicalPixelSizeY { get; }

		/// <summary>
		/// Gets information about the acquisition of the media.
		/// </summary>
		public RasterImageAcquisitionInfo GetAcquisitionInfo()
		{
			// A missing acquisition object or missing general section both produce an info object
			// whose fields are all null.
			if (_acquisitionInfo == null)
			{
				return new RasterImageAcquisitionInfo();
			}
			if (_acquisitionInfo.General == null)
			{
				return new RasterImageAcquisitionInfo();
			}
			// Each call builds a new info object from the current general section.
			return new RasterImageAcquisitionInfo(_acquisitionInfo.General.Hardware, 
				_acquisitionInfo.General.ImageProcessingSoftwareVersion,
				_acquisitionInfo.General.AcquisitionDateTime);
		}
	}
}
