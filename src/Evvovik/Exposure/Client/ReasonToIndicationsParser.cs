/*
 * Splits a reason string on "|" into findings, dropping empty pieces, and cuts each finding at its
 * first ":" into a region and a trimmed description, returning the pairs in input order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Exposure.Client
{
	public static class ReasonToIndicationsParser
	{
		private const string FINDINGS_SEPARATOR = "|";
		private const string REGIONS_TO_DESCRIPTION_SEPARATOR = ":";

		private static System.Tuple<string, string> BuildFinding(string findingString)
		{
			var delimiterPosition = findingString.IndexOf(REGIONS_TO_DESCRIPTION_SEPARATOR, System.StringComparison.Ordinal);
			// Without ":" the region is empty. With one, only the description is trimmed, so " 16
			// : caries " yields (" 16 ", "caries").
			if (delimiterPosition == -1)
			{
				return System.Tuple.Create(string.Empty, findingString.Trim());
			}

			var region = findingString.Substring(0, delimiterPosition);
			var description = findingString.Substring(delimiterPosition + 1);
			return System.Tuple.Create(region, description.Trim());

		}

		public static List<System.Tuple<string, string>> ParseReason(string reason)
		{
			// Null, empty or whitespace-only input gives an empty list rather than null.
			if (string.IsNullOrWhiteSpace(reason))
			{
				return new List<System.Tuple<string, string>>();
			}
			return reason.Split(new[] {FINDINGS_SEPARATOR}, System.StringSplitOptions.RemoveEmptyEntries).Select(BuildFinding).ToList();
		}
	}
}
