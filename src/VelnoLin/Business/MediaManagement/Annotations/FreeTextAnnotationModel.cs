/*
 * Holds a free-text annotation's text, text mode, text size, starting scene resolution and
 * original projection plane. The default colour is white. Every setter except TextSize goes
 * through the inherited CompareSetRaiseProperty helper. TextSize stores its value at once but
 * queues its property-change notification on a private scheduler, using one delayed executor per
 * property name. A static mapper initializer registers two versioned maps, and the second adds the
 * projection plane.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Annotations
{
    public class FreeTextAnnotationModel : RectangleAnnotationModel, IFreeTextAnnotationModel
    {
        readonly TaskFactory _taskFactory;
        /// <summary>
        /// Keyed by property name: GetOrAdd creates an executor on the first change and reuses it
        /// for later changes to the same property.
        /// </summary>
        readonly ConcurrentDictionary<string, AsyncDelayedSingularExecutor> _delayedExecutors = new ConcurrentDictionary<string, AsyncDelayedSingularExecutor>();
        /// <summary>
        /// Handed to _taskFactory in the constructor, so every StartNew in
        /// RaisePropertyChangedDelayed queues its work on this scheduler.
        /// </summary>
        readonly Tools.Tasks.SingleThreadedFifoTaskScheduler _taskScheduler = new Tools.Tasks.SingleThreadedFifoTaskScheduler(null);
        double _initialSceneResolution;
        string _text;
        int _textModeValue;
        double _textSize;
        OrientedRectangle _originalProjectionPlane;



        public FreeTextAnnotationModel()
        {
            Color = Color.FromRgb(255, 255, 255);

            _taskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, _taskScheduler);
        }

        public double InitialSceneResolution
        {
            set => CompareSetRaiseProperty(ref _initialSceneResolution, value);
            get => _initialSceneResolution;
        }
        public string Text
        {
            set => CompareSetRaiseProperty(ref _text, value);
            get => _text;
        }
        public int TextModeValue
        {
            set => CompareSetRaiseProperty(ref _textModeValue, value);
            get => _textModeValue;
        }

        public OrientedRectangle OriginalProjectionPlane
        {
            set => CompareSetRaiseProperty(ref _originalProjectionPlane, value);
            get => _originalProjectionPlane;
        }

        public double TextSize
        {
            // Unlike the other setters, this one updates the field synchronously, but the change
            // notification is raised later through the delayed executor.
            set => RaisePropertyChangedDelayed(ref _textSize, value);
            get => _textSize;
        }


        [MapperInitialization]
        static void InitializeMapper()
        {
            // Version 1 is defined before version 2.
            DefineMapV1();
            DefineMapV2();
        }

        void RaisePropertyChangedDelayed<T>(ref T field, T newValue, [CallerMemberName] string propertyName = default)
        {
            // Returns without touching the field when the value is unchanged or no caller name was
            // supplied.
            if (Equals(field, newValue) || propertyName is null) return;

            field = newValue;

            var executor = _delayedExecutors.GetOrAdd(propertyName, s => new AsyncDelayedSingularExecutor());

            // Unwrap exposes the inner ExecuteAsync task, which is never awaited, so the setter
            // returns immediately. The lambda passes 100 to ExecuteAsync along with the
            // notification callback.
            _taskFactory
                .StartNew(() => executor.ExecuteAsync(_ =>
                 {
                     RaisePropertyChanged(propertyName);

                     return Task.CompletedTask;
                 }, 100))
                .Unwrap()
                .ConfigureAwait(false);
        }

        static void DefineMapV2()
        {
            // Lists the same properties as version 1 plus OriginalProjectionPlane. The third
            // argument is true here and false for version 1.
            Mapper.DefineMap<FreeTextAnnotationModel>(2, "VelnoLin.Business.MediaManagement.Annotations.FreeTextAnnotationModel", true)
                  .Prop(model => model.Text)
                  .Prop(model => model.InitialSceneResolution)
                  .Prop(model => model.TextSize)
                  .Prop(model => model.TextModeValue)
                  .Prop(model => model.OriginalProjectionPlane);
        }

        static void DefineMapV1()
        {
            Mapper.DefineMap<FreeTextAnnotationModel>(1, "VelnoLin.Business.MediaManagement.Annotations.FreeTextAnnotationModel", false)
                  .Prop(model => model.Text)
                  .Prop(model => model.InitialSceneResolution)
                  .Prop(model => model.TextSize)
                  .Prop(model => model.TextModeValue);
        }
    }
}
