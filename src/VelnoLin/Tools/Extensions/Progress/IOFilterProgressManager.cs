/*
 * Counts filtered frames against a total and reports the percentage done through an event
 * aggregator. Initialize sets the total and publishes a start event. Each later OnFilterApplied
 * call counts one frame and publishes either a progress event or, on the last frame, an end event
 * followed by Reset. Calls made before Initialize or after completion are logged and ignored.
 * Every event carries the Guid created in the constructor, so repeated runs share one id.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Tools.Extensions.Progress
{
    public class IOFilterProgressManager : IFilterProgressManager
    {
        private readonly IFenterixEventAggregator _eventAggregator;
        private readonly ILogger _logger;

        private int _numberOfViewsetFrames;
        private int _numberOfAlreadyFilteredFrames;
        private float _progress;

        private Guid _id;
        /// <summary>
        /// Set by Initialize and cleared by Reset; it decides whether OnFilterApplied counts a
        /// frame.
        /// </summary>
        private bool _inProgress;

        private string _description;
        private string _longDescription;

        public IOFilterProgressManager(IFenterixEventAggregator eventAggregator, ILoggerService loggerService)
        {
            _eventAggregator = eventAggregator;
            _logger = loggerService.GetLogger(this.GetType());

            // This id is created once per instance and never changes, so start, progress and end
            // tokens can be matched to each other.
            _id = Guid.NewGuid();
            _description = "Filtering...";
            _longDescription = "Filtering of IO Viewset images in progress";
        }

        public string Description
        {
            get { return _description; }
            
            set 
            {
                Assertion.NotNull(value, () => value);
                _description = value; 
            }
        }

        public string LongDescription
        {
            get { return _longDescription; }
            
            set 
            {
                Assertion.NotNull(value, () => value);
                _longDescription = value; 
            }
        }

        public void Initialize(int numberOfFrames)
        {
            _numberOfViewsetFrames = numberOfFrames;
            _numberOfAlreadyFilteredFrames = 0;
            _progress = 0;
            _inProgress = true;

            _logger.Debug("Starting progress tracking of filtering with " + numberOfFrames.ToString() + "frames.");

            _eventAggregator.GetEvent<ProgressStartEvent>().Publish(new ProgressToken(_id, Description, LongDescription, _progress));
        }

        public void OnFilterApplied()
        {
            if (!_inProgress)
            {
                _logger.Debug("OnFilterApplied called without progress being initialized!");
                return;
            }

            _numberOfAlreadyFilteredFrames++;

            // The float cast keeps the division from truncating, so 3 of 8 frames gives 37.5
            // instead of 0.
            _progress = ((float)(_numberOfAlreadyFilteredFrames) / _numberOfViewsetFrames) * 100;

            // With >=, the final frame publishes only the end event, carrying 100, and no progress
            // event.
            if (_numberOfAlreadyFilteredFrames >= _numberOfViewsetFrames)
            {
                _eventAggregator.GetEvent<ProgressEndEvent>().Publish(new ProgressToken(_id, Description, LongDescription, _progress));
                _logger.Debug("Filtering process finished!");

                Reset();
                return;
            }

            _eventAggregator.GetEvent<ProgressEvent>().Publish(new ProgressToken(_id, Description, LongDescription, _progress));
            _logger.Debug("OnFilterApplied: " + _numberOfAlreadyFilteredFrames.ToString() + " of " + _numberOfViewsetFrames.ToString() + "images filtered");
        }

        /// <summary>
        /// The frame total is kept, but Initialize must be called again before more frames are
        /// counted.
        /// </summary>
        private void Reset()
        {
            _numberOfAlreadyFilteredFrames = 0;
            _progress = 0;

            _inProgress = false;
        }
    }
}
