/*
 * Iterates meta properties in order and passes each one holding streams to a callback as a
 * sequence of streams. There is a synchronous version and an asynchronous version. Property values
 * that are null or not streams are skipped, and a null callback turns every call into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.ExternalMetaData.Metaprogramming;

namespace VelnoLin.Business.Model.ExternalMetaData.StreamHandling
{
   public static class Extensions
   {
      public static void ProcessNonNullStreams(this IEnumerable<MetaProperty> streamProperties, Action<MetaProperty, IEnumerable<SerializableStream>> action)
      {
         foreach (var streamProperty in streamProperties)
         {
            var property = streamProperty.Get();

            // A single stream is wrapped in a one-element array, so the callback always receives a
            // sequence. The single-stream test runs before the collection test.
            if (property is SerializableStream stream)
               action?.Invoke(streamProperty, new[] {stream});

            else if (property is IEnumerable<SerializableStream> streams)
               action?.Invoke(streamProperty, streams);
         }
      }

      public static async Task ProcessNonNullStreamsAsync(this IEnumerable<MetaProperty> streamProperties, Func<MetaProperty, IEnumerable<SerializableStream>, Task> action)
      {
         foreach (var streamProperty in streamProperties)
         {
            var property = streamProperty.Get();

            if (property is SerializableStream stream)
               await (action?.Invoke(streamProperty, new[] {stream}) ?? Task.CompletedTask).ConfigureAwait(false);

            else if (property is IEnumerable<SerializableStream> streams)
               await (action?.Invoke(streamProperty, streams) ?? Task.CompletedTask).ConfigureAwait(false);
         }
      }
   }
}
