/*
 * Sums memory-cost tokens into one estimate. Permanent costs accumulate, but only the largest
 * temporary cost across load, display and other tokens is added. A logger created once in the
 * static constructor traces each step at debug level.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;

namespace VelnoLin.Business.MediaManagement.MediaBase.Memory
{
	public static class MemCostTokenExtensions
	{
		private static readonly ILogger StaticLogger;

		public static ulong CalculateTotalMemCost(this IEnumerable<MemCostToken> tokenCollection)
		{
			ulong permanentCost = 0uL;
			ulong maxTemporaryLoadCost = 0uL;
			ulong maxTemporaryDisplayCost = 0uL;
			ulong maxTemporaryOtherCost = 0uL;
			// Load tokens for a media already seen are skipped entirely, so a repeated load of the
			// same media adds neither permanent nor temporary cost. Equality follows the media
			// type's Equals and GetHashCode.
			HashSet<IMediaBaseModel> countedMedia = new HashSet<IMediaBaseModel>();
			foreach (MemCostToken token in tokenCollection)
			{
				if (token is LoadMediaMemCostToken)
				{
					IMediaBaseModel media = ((LoadMediaMemCostToken)token).Media;
					if (!countedMedia.Contains(media))
					{
						countedMedia.Add(media);
						permanentCost += token.PermanentMemCost;
						maxTemporaryLoadCost = Math.Max(maxTemporaryLoadCost, token.TemporaryMemCost);
					}
				}
				else if (token is DisplayMediaMemCostToken)
				{
					permanentCost += token.PermanentMemCost;
					maxTemporaryDisplayCost = Math.Max(maxTemporaryDisplayCost, token.TemporaryMemCost);
				}
				else
				{
					permanentCost += token.PermanentMemCost;
					maxTemporaryOtherCost = Math.Max(maxTemporaryOtherCost, token.TemporaryMemCost);
				}
				StaticLogger.DebugFormat("Totalling memory cost: Token {0}, perm cost: {1}, temp load cost: {2}, temp display cost: {3}, temp other cost: {4}", token, permanentCost, maxTemporaryLoadCost, maxTemporaryDisplayCost, maxTemporaryOtherCost);
			}
			// Example: a load token (100, 40), a display token (50, 60) and an other token (10, 5)
			// give 160 + max(40, 60, 5) = 220. An empty collection gives 0.
			ulong totalCost = permanentCost + Math.Max(maxTemporaryLoadCost, Math.Max(maxTemporaryDisplayCost, maxTemporaryOtherCost));
			StaticLogger.DebugFormat("Resulting memory cost: {0}", totalCost);
			return totalCost;
		}

		static MemCostTokenExtensions()
		{
			StaticLogger = LoggerService.GetInstance().GetLogger(typeof(MemCostTokenExtensions));
		}
	}
}
