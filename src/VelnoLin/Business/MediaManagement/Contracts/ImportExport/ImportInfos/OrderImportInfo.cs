/*
 * Mutable import record of an order. Equals and GetHashCode both use one identity string, so
 * Distinct and hash sets treat orders with equal identity as duplicates.
 */
using System;
using VelnoLin.Business.UserManagement.Contracts;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public class OrderImportInfo
	{
		public UserImportInfo? IndicatingDoctor { get; set; }

		public string Reason { get; set; }

		public bool IsPatientPregnant { get; set; }

		public string? RequestID { get; set; }

		public Guid AssociatedMedia { get; set; }

		public override string ToString()
		{
			return Reason;
		}

		public override int GetHashCode() // distinct
		{
			return GetIdentity().GetHashCode();
		}

		public override bool Equals(object obj) // distinct
		{
			var left = GetIdentity();
			return obj is OrderImportInfo right && left.Equals(right.GetIdentity());
		}

		/// <summary>
		/// Takes the first non-null of RequestID, Reason or the lowercased doctor text, and falls
		/// back to empty when all three are null. All orders with all three null are therefore
		/// equal.
		/// </summary>
		private string GetIdentity()
		{
			return RequestID ?? Reason ?? IndicatingDoctor?.ToString()?.ToLowerInvariant() ?? string.Empty;
		}
	}
}
