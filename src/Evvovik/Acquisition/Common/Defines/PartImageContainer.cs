using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines
{
	/// <summary>
	/// Class PartImageContainer.
	/// </summary>
	/// <seealso cref="System.ICloneable" />
	[Serializable]
	public class PartImageContainer : ICloneable
	{
		#region constructor

		/// <summary>
		/// Standard-Constructor.
		/// </summary>
		public PartImageContainer() : this(0)
		{
		}

		/// <summary>
		/// Constructor with index of partImage
		/// </summary>
		/// <param name="partImageIndex">Index of partImage.</param>
		public PartImageContainer(short partImageIndex)
		{
			// FocalCurve starts as an empty list, so ToString and Clone work on a new instance.
			FocalCurve = new List<PointF>();
			PartImageIndex = partImageIndex;
		}

		#endregion constructor

		/// <summary>
		/// Gets or sets the index of the part image.
		/// </summary>
		/// <value>The index of the part image.</value>
		[XmlElement(ElementName = "PartImageIndex")]
		public short PartImageIndex { get; set; }
		/// <summary>
		/// Gets or sets the focal curve.
		/// </summary>
		/// <value>The focal curve.</value>
		[XmlElement(ElementName = "FocalCurve")]
		public List<PointF> FocalCurve { get; set; }
		/// <summary>
		/// Gets or sets the relative x start.
		/// </summary>
		/// <value>The relative x start.</value>
		[XmlElement(ElementName = "RelativeXStart")]
		public double RelativeXStart { get; set; }
		/// <summary>
		/// Gets or sets the relative x end.
		/// </summary>
		/// <value>The relative x end.</value>
		[XmlElement(ElementName = "RelativeXEnd")]
		public double RelativeXEnd { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance is completed.
		/// </summary>
		/// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
		[XmlElement(ElementName = "IsCompleted")]
		public bool IsCompleted { get; set; }

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		public override string ToString()
		{
			return string.Format("PartImageContainer - Index:{0} | FocalCurve: {1} | Start: {2} | End: {3} | IsCompleted: {4}", PartImageIndex, FocalCurve != null ? FocalCurve.Count.ToString() : "null", RelativeXStart, RelativeXEnd, IsCompleted);
		}

		/// <summary>
		/// Makes a deep copy of this instance.
		/// </summary>
		/// <returns>A new instance of <see cref="PartImageContainer" />.</returns>
		public object Clone()
		{
			// FocalCurve is copied into a new list, so the clone and the original can add or
			// remove points independently. PointF is a value type, so the points are copied as
			// well. A null FocalCurve makes the list constructor throw.
			var result = new PartImageContainer(PartImageIndex)
			{
				FocalCurve = new List<PointF>(FocalCurve),
				RelativeXStart = RelativeXStart,
				RelativeXEnd = RelativeXEnd,
				IsCompleted = IsCompleted
			};
			return result;
		}

		/// <summary>
		/// Gets the cropped relative x.
		/// </summary>
		/// <param name="currentRelativeX">The current relative x.</param>
		/// <returns>System.Double.</returns>
		public double GetCroppedRelativeX(double currentRelativeX)
		{
			// Clamps to [RelativeXStart, RelativeXEnd], for example 0.9 with a range of 0.2 to 0.6
			// gives 0.6. If Start is greater than End, the result is always End.
			double relativeX = currentRelativeX;
			relativeX = Math.Max(relativeX, RelativeXStart);
			relativeX = Math.Min(relativeX, RelativeXEnd);

			return relativeX;
		}

		/// <summary>
		/// Gets the cropped relative y.
		/// </summary>
		/// <param name="currentRelativeY">The current relative y.</param>
		/// <returns>System.Double.</returns>
		public static double GetCroppedRelativeY(double currentRelativeY)
		{
			// Y is clamped to the whole height [0, 1], for example -0.1 gives 0.0 and 1.3 gives
			// 1.0.
			double relativeY = currentRelativeY;
			relativeY = Math.Max(relativeY, 0.0);
			relativeY = Math.Min(relativeY, 1.0);

			return relativeY;
		}

		/// <summary>
		/// Gets the part image container.
		/// </summary>
		/// <param name="partImageContainerList">The part image container list.</param>
		/// <param name="currentRelativeX">The current relative x.</param>
		/// <returns>PartImageContainer.</returns>
		/// <exception cref="System.ArgumentNullException">partImageContainerList</exception>
		public static PartImageContainer GetPartImageContainer(List<PartImageContainer> partImageContainerList, double currentRelativeX)
		{
			if (partImageContainerList == null)
				throw new ArgumentNullException(nameof(partImageContainerList));

			PartImageContainer partImage = null;

			// The first container whose inclusive range contains X wins, so at a shared boundary
			// such as 0.5 with ranges 0 to 0.5 and 0.5 to 1, the earlier list entry is returned.
			// Returns null when no range matches or the list is empty.
			foreach (var container in partImageContainerList)
			{
				if (container.RelativeXStart <= currentRelativeX && container.RelativeXEnd >= currentRelativeX)
				{
					partImage = container;
					break;
				}
			}
			return partImage;
		}

		/// <summary>
		/// Gets the total width regarding relative position.
		/// </summary>
		/// <returns>System.Double.</returns>
		public double GetTotalWidthRelative()
		{
			// Start 0.25 and end 0.75 give a width of 0.5. The result is negative if Start is
			// greater than End.
			return RelativeXEnd - RelativeXStart;
		}
	}
}
