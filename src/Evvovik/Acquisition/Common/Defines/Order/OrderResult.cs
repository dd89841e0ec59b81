/*
 * Pairs a result type name with a raw byte payload and defines value equality over both,
 * serialized as XML elements.
 */
using System;
using System.Linq;
using System.Xml.Serialization;


// ReSharper disable once CheckNamespace
namespace Evvovik.Acquisition.Common.Defines.Order
{
	[Serializable]
	public class OrderResult
	{
		[XmlElement(ElementName = "ResultType")]
		public string ResultType { get; set; }

		[XmlElement(ElementName = "Result")]
		public byte[] Result;

		public override bool Equals(object obj)
		{
			try
			{
				if (obj == null)
				{
					return false;
				}
				var p = obj as OrderResult;
				if (p == null)
				{
					return false;
				}

				var resultsEqual = false;
				// Two null payloads count as equal, a single null payload makes the results
				// unequal, and otherwise the bytes are compared in order including length.
				if (Result == null && p.Result == null)
				{
					resultsEqual = true;
				}
				else if (Result == null || p.Result == null)
				{
					return false;
				}
				else
				{
					resultsEqual = Result.SequenceEqual(p.Result);
				}

				return (resultsEqual && string.Equals(ResultType, p.ResultType));
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override int GetHashCode()
		{
			// Only ResultType is hashed, so objects equal under Equals always share a hash even
			// though payload bytes are not hashed.
			return ResultType == null ? 0 : ResultType.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("ResultType={0} | Length={1}", (ResultType ?? string.Empty), Result == null ? 0 : Result.Length);
		}
	}
}
