using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Published with stream providers whose import items are to be gathered, and the method that gathers them.
    /// </summary>
    public class RequestStreamProviderEvaluationEvent : FenterixEvent<StreamProviderEvaluationEventArgs>
    {
    }

    public class StreamProviderEvaluationEventArgs
    {
        public StreamProviderEvaluationEventArgs(Func<IEnumerable<IStreamProvider>, IEnumerable<IMediaImportItem>> evaluationMethod, IEnumerable<IStreamProvider> streamProviders)
        {
            EvaluationMethod = evaluationMethod;
            StreamProviders = streamProviders;
        }

        public Func<IEnumerable<IStreamProvider>, IEnumerable<IMediaImportItem>> EvaluationMethod { get; }

        public IEnumerable<IStreamProvider> StreamProviders { get; }
    }
}
