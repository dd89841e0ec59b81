/*
 * Mutable transfer object mirroring XRayData's five fields: an indication string and four numeric
 * readings. It converts both ways, from a value through the copying constructor and back through
 * ToValue, so fields can be edited before the value is rebuilt.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
	public class XRayDto
	{
		private string _indication;

		private double _doseAreaProduct;

		private double _radiationOnTime;

		private double _tubeCurrent;

		private double _tubeVoltage;

		public XRayDto()
		{
		}

		/// <summary>
		/// Copies each field from the value; the parameterless constructor leaves the string null
		/// and the numbers zero.
		/// </summary>
		public XRayDto(XRayData value)
		{
			Indication = value.Indication;
			DoseAreaProduct = value.DoseAreaProduct;
			RadiationOnTime = value.RadiationOnTime;
			TubeCurrent = value.TubeCurrent;
			TubeVoltage = value.TubeVoltage;
		}

		public string Indication
		{
			get
			{
				return _indication;
			}
			set
			{
				_indication = value;
			}
		}

		public double DoseAreaProduct
		{
			get
			{
				return _doseAreaProduct;
			}
			set
			{
				_doseAreaProduct = value;
			}
		}

		public double RadiationOnTime
		{
			get
			{
				return _radiationOnTime;
			}
			set
			{
				_radiationOnTime = value;
			}
		}

		public double TubeCurrent
		{
			get
			{
				return _tubeCurrent;
			}
			set
			{
				_tubeCurrent = value;
			}
		}

		public double TubeVoltage
		{
			get
			{
				return _tubeVoltage;
			}
			set
			{
				_tubeVoltage = value;
			}
		}

		/// <summary>
		/// Builds a new XRayData from the current fields in constructor order.
		/// </summary>
		public XRayData ToValue()
		{
			return new XRayData(Indication, DoseAreaProduct, RadiationOnTime, TubeCurrent, TubeVoltage);
		}
	}
}
