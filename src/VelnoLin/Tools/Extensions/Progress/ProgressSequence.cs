namespace VelnoLin.Tools.Extensions.Progress;

using System;
using System.Globalization;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Properties;
using Progress.Contracts;

/// <summary>
/// Provides the functionality for sending a series of progress events dedicated to a single task.
/// </summary>
/// <remarks>
/// All publishing methods are thread safe, which means that they can be called from multiple threads.  
/// This is however a strict requirement as otherwise a publisher state conflict could arise. On the other hand it is the clients responsibility 
/// to make sure that concurrent calls to publishing methods are complete before a progress sequence is destructed!
/// </remarks>
public sealed class ProgressSequence : IProgressSequence, IDisposable
{
    private readonly object _lockObject;

    private readonly ILogger _logger;
    private readonly ProgressStartEvent _progressStartEvent;
    private readonly ProgressEvent _progressEvent;
    private readonly ProgressEndEvent _progressEndEvent;
    
    private readonly Guid _id;
    private string? _description;
    private string? _longDescription;

    private bool _disposed;
    private float _progressValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressSequence"/> class.
    /// </summary>
    /// <remarks>
    /// Publisher instances should only be created by the <see cref="ProgressController"/>.
    /// </remarks>
    /// <param name="eventAggregator">The event aggregator to be used for sending events between components.</param>
    /// <param name="loggerService">The logger service to be used.</param>
    public ProgressSequence(IFenterixEventAggregator eventAggregator, ILoggerService loggerService)
    {
        _lockObject = new object();

        _logger = loggerService.GetLogger(GetType());

        // The events are resolved once here and reused for every publish.
        _progressStartEvent = eventAggregator.GetEvent<ProgressStartEvent>();
        _progressEvent = eventAggregator.GetEvent<ProgressEvent>();
        _progressEndEvent = eventAggregator.GetEvent<ProgressEndEvent>();
        
        // The id is fixed for the lifetime of the instance and is carried by every token, so
        // subscribers can match start, update and end events of the same sequence.
        _id = Guid.NewGuid();

        // These defaults apply until PublishStart supplies its own range.
        StartValue = DefaultStartValue;
        EndValue = DefaultEndValue;
        State = ProgressSequenceState.NotStarted;
    }

    #region IProgressSequence implementation

    /// <summary>
    /// Gets the maximum allowed length of the short description.
    /// </summary>
    public int DescriptionMaxLength => 32;
        
    /// <summary>
    /// Gets the default start value to be used.
    /// </summary>
    public float DefaultStartValue => 0.0f;

    /// <summary>
    /// Gets the default end value to be used.
    /// </summary>
    public float DefaultEndValue => 100;
        
    /// <summary>
    /// Gets the unique id of this progress sequence.
    /// </summary>
    public Guid Id => _id;

    /// <summary>
    /// Gets or sets a short description to be sent with events.
    /// </summary>
    /// <remarks>
    /// Setting a description which exceeds the maximum allowed number of character will clip it to the first
    /// characters.
    /// </remarks>
    public string Description
    {
        get
        {
            lock (_lockObject)
            {
                // This is null until PublishStart has assigned a description.
                return _description!;
            }
        }

        set
        {
            lock (_lockObject)
            {
                Assertion.NotNull(value, () => value);

                var progressDescription = value;

                if (progressDescription.Length > DescriptionMaxLength)
                {
                    _logger.Warn(string.Format(CultureInfo.InvariantCulture, "The short description '{0}' of a progress sequence exceeds the allowed number of characters ({1}). It will be clipped.", 
                        progressDescription, DescriptionMaxLength));

                    // This clips to exactly DescriptionMaxLength characters including the
                    // ellipsis. With 32, the first 29 characters are kept and "..." is appended. A
                    // limit of 3 or less leaves no room for the ellipsis, so the text is cut
                    // without one.
                    progressDescription = DescriptionMaxLength <= 3 ? 
                        progressDescription.Substring(0, DescriptionMaxLength) : progressDescription.Substring(0, DescriptionMaxLength - 3) + "...";
                }

                _description = progressDescription;
            }
        }
    }

    /// <summary>
    /// Gets or sets an arbitrary extended description to be sent with events.
    /// </summary>
    public string? LongDescription
    {
        get
        {
            lock (_lockObject)
            {
                return _longDescription;
            }
        }
        set
        {
            lock (_lockObject)
            {
                Assertion.NotNull(value, () => value);

                _longDescription = value;
            }
        }
    }

    /// <summary>
    /// Gets the start value.
    /// </summary>
    public float StartValue { get; private set; }

    /// <summary>
    /// Gets the end value.
    /// </summary>
    public float EndValue  { get; private set; }

    /// <summary>
    /// Gets the current progress value.
    /// </summary>
    public float ProgressValue
    {
        get => _progressValue;
        private set
            {
                // Out-of-range values are clamped with a warning instead of rejected. With the
                // range [0, 100], a value of -5 is stored as 0 and 120 is stored as 100.
                if (value < StartValue)
                {
                    var description = string.Format(CultureInfo.InvariantCulture, "The progress value {0} for '{1}' is out of range [{2}, {3}]", value, Description, StartValue, EndValue);

                    _logger.WarnFormat(description);
                    _progressValue = StartValue;
                }
                else
                {
                    if (value > EndValue)
                    {
                        var description = string.Format(CultureInfo.InvariantCulture, "The progress value {0} for '{1}' is out of range [{2}, {3}]", value, Description, StartValue, EndValue);

                        _logger.WarnFormat(description);
                        _progressValue = EndValue;
                    }
                    else
                    {
                        _progressValue = value;
                    }
                }
            }
        }

    /// <summary>
    /// Gets the current state of this progress publisher.
    /// </summary>
    public ProgressSequenceState State { get; private set; }

    /// <summary>
    /// Signals the start of a long-running process.
    /// </summary>
    /// <param name="description">A short description.</param>
    public void PublishStart(string description)
    {
        Assertion.NotNull(description, () => description);

        // The long description defaults to the short one, and the initial value 0 lies at the
        // start of the default range [0, 100].
        PublishStart(description, description, 0, DefaultStartValue, DefaultEndValue);
    }

    /// <summary>
    /// Signals the start of a long-running process.
    /// </summary>
    /// <param name="description">A short description.</param>
    /// <param name="progressValue">An initial progress value for the operation (in range [0, 100].</param>
    public void PublishStart(string description, float progressValue)
    {
        Assertion.NotNull(description, () => description);

        PublishStart(description, description, progressValue, DefaultStartValue, DefaultEndValue);
    }

    /// <summary>
    /// Signals the start of a long-running process.
    /// </summary>
    /// <param name="description">A short description.</param>
    /// <param name="longDescription">An extended description.</param>
    /// <param name="progressValue">An initial progress value for the operation (in range [0, 100].</param>
    public void PublishStart(string description, string longDescription, float progressValue)
    {
        Assertion.NotNull(description, () => description);
        Assertion.NotNull(longDescription, () => longDescription);

        PublishStart(description, longDescription, progressValue, DefaultStartValue, DefaultEndValue);
    }

    /// <summary>
    /// Signals the start of a long-running process.
    /// </summary>
    /// <param name="description">A short description.</param>
    /// <param name="progressValue">An initial progress value for the operation (in range [<paramref name="startValue"/>, <paramref name="endValue"/>].</param>
    /// <param name="startValue">The start value in the target's value range.</param>
    /// <param name="endValue">The end value in the target's value range.</param>
    public void PublishStart(string description, float progressValue, float startValue, float endValue)
    {
        Assertion.NotNull(description, () => description);
                
        PublishStart(description, description, progressValue, startValue, endValue);
    }

    /// <summary>
    /// Signals the start of a long-running process.
    /// </summary>
    /// <param name="description">A short description.</param>
    /// <param name="longDescription">An extended description.</param>
    /// <param name="progressValue">
    /// An initial progress value for the operation (in range [<paramref name="startValue"/>, <paramref name="endValue"/>].
    /// </param>
    /// <param name="startValue">The start value in the target's value range.</param>
    /// <param name="endValue">The end value in the target's value range.</param>
    public void PublishStart(string description, string longDescription, float progressValue, float startValue, float endValue)
    {
        Assertion.NotNull(description, () => description);
        Assertion.NotNull(longDescription, () => longDescription);

        // Equal start and end values pass this check; only a reversed range is rejected.
        if (endValue < startValue)
        {
            throw new FenterixInvalidArgumentException(string.Format(CultureInfo.InvariantCulture, ExceptionResources.InvalidProgressStartEndValues, startValue, endValue));
        }

        ProgressToken? progressToken;

        lock (_lockObject)
        {
            // A sequence starts only once. After PublishEnd the state is Ended, so it can never be
            // restarted and a new instance is required.
            if (State != ProgressSequenceState.NotStarted)
                throw new FenterixInvalidOperationException(string.Format(CultureInfo.InvariantCulture, ExceptionResources.InvalidPublisherStateForStart, State));

            // StartValue and EndValue must be assigned before ProgressValue, because the
            // ProgressValue setter clamps against the current range. In the other order, the
            // initial value would be clamped to the previous or default range.
            StartValue = startValue;
            EndValue = endValue;
            ProgressValue = progressValue;
            Description = description;
            LongDescription = longDescription;

            // The state changes only after every value has been assigned. If one of the assertions
            // above throws, the sequence stays NotStarted and PublishStart can be called again.
            State = ProgressSequenceState.Started;

            progressToken = new ProgressToken(Id, Description, LongDescription, NormalizeProgressValue(ProgressValue));
        }
        
        // The event is raised outside the lock so that subscribers never run while the lock is
        // held. A subscriber that calls back into this sequence, or blocks on another thread that
        // does, cannot deadlock here. The token was built inside the lock, so it is a consistent
        // snapshot even if another thread changes the values before publishing.
        _progressStartEvent.Publish(progressToken);
    }

    /// <summary>
    /// Sends a progress update for a long-running process.
    /// </summary>
    /// <param name="progressValue">A progress value between the start and end value. A value outside that range will set the progress to the limits accordingly.</param>
    public void PublishProgress(float progressValue)
    {
        ProgressToken? progressToken;

        lock (_lockObject)
        {
            // Updates are accepted only between start and end. Before PublishStart, and after
            // PublishEnd, this throws.
            if (State != ProgressSequenceState.Started)
                throw new FenterixInvalidOperationException(string.Format(CultureInfo.InvariantCulture, ExceptionResources.InvalidPublisherStateForUpdate, State));

            ProgressValue = progressValue;

            progressToken = new ProgressToken(Id, Description, LongDescription, NormalizeProgressValue(ProgressValue));
        }            

        _progressEvent.Publish(progressToken);
    }

    /// <summary>
    /// Signals the end of a long-running process.
    /// </summary>
    public void PublishEnd()
    {
        // The end value normalizes to 100, so subscribers see completion.
        PublishEnd(EndValue);
    }

    /// <summary>
    /// Signals the end of a long-running process.
    /// </summary>
    /// <param name="progressValue">A progress value between the start and end value. A value outside that range will set the progress to the limits accordingly.</param>
    public void PublishEnd(float progressValue)
    {
        ProgressToken? progressToken;

        lock (_lockObject)
        {
            if (State != ProgressSequenceState.Started)
                throw new FenterixInvalidOperationException(string.Format(CultureInfo.InvariantCulture, ExceptionResources.InvalidPublisherStateForEnd, State));

            ProgressValue = progressValue;
            progressToken = new ProgressToken(Id, Description, LongDescription, NormalizeProgressValue(ProgressValue));
            // The token is captured before the state switches to Ended. Once the lock is released,
            // any further PublishProgress or PublishEnd call throws, so at most one end event is
            // published per sequence.
            State = ProgressSequenceState.Ended;
        }           
        
        _progressEndEvent.Publish(progressToken);
    }
    #endregion

    #region IDisposable
    /// <summary>
    /// Releases all resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases all resources.
    /// </summary>
    /// <param name="disposing">true, if explicitly disposing. false, if in finalizer.</param>
    private void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        // An end event is sent only for a sequence that was started and not yet ended. A
        // NotStarted or Ended sequence is disposed silently.
        if (State == ProgressSequenceState.Started)
        {
            if (!disposing)
            {
                _logger.WarnFormat("Sending progress end event for unfinished progress sequence '{0}' in ProgressSequence dtor. An explicit call to PublishEnd() or Dispose() should be done instead.", Description);
            }

            // PublishEnd sets the state to Ended before it publishes. If a subscriber throws,
            // _disposed stays false, and a repeated Dispose sees Ended and only sets the flag.
            PublishEnd(EndValue);
        }

        _disposed = true;
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Normalizes the given progress value to the range [0 100].
    /// </summary>
    /// <param name="progressValue">The progress value to be normalized.</param>
    /// <returns>The normalized progress value.</returns>
    private float NormalizeProgressValue(float progressValue)
    {
        // This maps the value linearly onto 0 to 100. For example, with StartValue 10, EndValue 60
        // and a value of 35, the range is 50, the offset is 25, and the result is 100 * 25 / 50 =
        // 50.
        var range = EndValue - StartValue;
        
        // An empty range (StartValue == EndValue) is allowed by PublishStart. It reports 0 instead
        // of dividing by zero.
        if (range <= 0.0f)
        {
            return 0.0f;
        }

        var value = progressValue - StartValue;

        return 100 * value / range;
    }

    #endregion
}
