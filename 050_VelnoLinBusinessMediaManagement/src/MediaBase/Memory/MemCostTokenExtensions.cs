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

		/// <summary>
		/// Sums permanent costs and adds only the largest temporary cost across the load, display
		/// and other groups, since temporary memory is assumed not to be held at the same time.
		/// </summary>
		public static ulong CalculateTotalMemCost(this IEnumerable<MemCostToken> tokenCollection)
		{
			ulong num = 0uL;
			ulong num2 = 0uL;
			ulong num3 = 0uL;
			ulong num4 = 0uL;
			HashSet<IMediaBaseModel> hashSet = new HashSet<IMediaBaseModel>();
			// Example: load A (perm 10, temp 5), load A again, display (perm 2, temp 8) gives 12 +
			// max(5, 8) = 20.
			foreach (MemCostToken item in tokenCollection)
			{
				if (item is LoadMediaMemCostToken)
				{
					IMediaBaseModel media = ((LoadMediaMemCostToken)item).Media;
					// A repeated load token for the same media is skipped entirely, so its
					// permanent and temporary costs are not counted twice.
					if (!hashSet.Contains(media))
					{
						hashSet.Add(media);
						num += item.PermanentMemCost;
						num2 = Math.Max(num2, item.TemporaryMemCost);
					}
				}
				else if (item is DisplayMediaMemCostToken)
				{
					num += item.PermanentMemCost;
					num3 = Math.Max(num3, item.TemporaryMemCost);
				}
				else
				{
					num += item.PermanentMemCost;
					num4 = Math.Max(num4, item.TemporaryMemCost);
				}
				StaticLogger.DebugFormat("Totalling memory cost: Token {0}, perm cost: {1}, temp load cost: {2}, temp display cost: {3}, temp other cost: {4}", item, num, num2, num3, num4);
			}
			// Returns 0 for an empty collection; the addition is unchecked and wraps on overflow.
			ulong num5 = num + Math.Max(num2, Math.Max(num3, num4));
			StaticLogger.DebugFormat("Resulting memory cost: {0}", num5);
			return num5;
		}

		static MemCostTokenExtensions()
		{
			StaticLogger = LoggerService.GetInstance().GetLogger(typeof(MemCostTokenExtensions));
		}
	}
}
