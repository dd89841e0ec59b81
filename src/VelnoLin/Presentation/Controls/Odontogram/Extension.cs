/*
 * Reads quadrant and tooth digits from the enum member's name. The digits must sit right after a
 * five-character prefix, so "Tooth51" gives quadrant 5 → 1 and tooth 1.
 */
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Controls.Odontogram
{
	public static class Extension
	{
		public static int GetToothQuadrantNumber(this AnatomicRegionName logicalName)
		{
			string name = logicalName.ToString();
			if (!name.Contains("Tooth"))
			{
				return -1;
			}
			// int.Parse throws if this character is not a digit. Quadrants 5–8 map onto 1–4.
			int quadrant = int.Parse(name.Substring(5, 1));
			if (quadrant > 4)
			{
				quadrant = quadrant - 4;
			}
			return quadrant;
		}

		public static int GetToothNumber(this AnatomicRegionName logicalName)
		{
			string name = logicalName.ToString();
			if (!name.Contains("Tooth"))
			{
				return -1;
			}
			return int.Parse(name.Substring(6, 1));
		}
	}
}
