/*
 * Re-reads the debug section from the configuration file on each call and turns its
 * OrderExecutionMode text into an OrderExecutionMode value. It falls back to AutoAccept when the
 * section is missing or when reading it throws.
 */
using System.Configuration;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Order;
#pragma warning disable 1591

namespace WELVEZA.Configuration
{
	internal abstract class WelvezaConfigurationManager
	{
		public static readonly string SectionName = nameof(DebugConfigurationSection);

		internal static OrderExecutionMode GetOrderExecutionMode()
		{
			OrderExecutionMode orderExecutionMode = OrderExecutionMode.AutoAccept;

			try
			{
				var debugSection = TryGetRefreshedSection();
				if (debugSection != null)
				{
					// The match is exact and case-sensitive. Only "Manual" selects manual mode;
					// "manual", an empty string or any other text gives AutoAccept.
					orderExecutionMode = debugSection.OrderExecutionMode == "Manual" ? OrderExecutionMode.Manual : OrderExecutionMode.AutoAccept;
				}
			}
			catch
			{
				//ignored >> default value will be returned
			}

			return orderExecutionMode;
		}

		/// <summary>
		/// Gets the fresh values from config file writeen by config manager
		/// </summary>
		/// <returns></returns>
		private static DebugConfigurationSection TryGetRefreshedSection()
		{
			// Refreshing first makes GetSection re-read the file, so edits made while the process
			// runs apply on the next call.
			ConfigurationManager.RefreshSection(SectionName);
			return ConfigurationManager.GetSection(SectionName).Cast<DebugConfigurationSection>();
		}
	}
}
