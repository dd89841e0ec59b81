/*
 * Declares a marker interface for an empty summary set, together with a class whose Summaries
 * holds a new, empty list for each instance.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   public interface IEmptyMediaSummarySet : IMediaSummarySet
   {
   }

   public class EmptyMediaSummarySet : IMediaSummarySet
   {
      public EmptyMediaSummarySet()
      {
         Summaries = new List<IMediaSummary>();
      }

      public IReadOnlyCollection<IMediaSummary> Summaries { get; }
   }
}
