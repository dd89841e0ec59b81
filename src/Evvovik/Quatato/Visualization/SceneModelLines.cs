/*
 * Generic scene model holding a list of lines that a generic line renderer draws. The setters
 * replace, append to or clear the list under a lock, and GetLines hands out a copy taken under the
 * same lock, so a reader never sees the list partway through an update.
 */
using Evvovik.Quatato.Utilities;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelLines<TScene, TLine> : SceneModelLineBase<TScene>, ISceneModelLines<TScene, TLine>
         where TScene : Scene
    {
        private readonly List<TLine> _lines;

        public SceneModelLines(SceneModelConfig<TScene> config)
            : base(config, new Pen(new ArgbColor(Colors.Yellow), DashStyles.Solid, 1.0))
        {
            _lines = new List<TLine>();
            LineRenderMode = LineRenderMode.PerspectiveCorrectedQuadLine;
            IsVisible = true;
        }

        public void SetLines(IEnumerable<TLine> lines)
        {
            // The input is enumerated before the lock is taken, so a slow or lazy sequence does
            // not hold the lock.
            var linesArray = lines.ToArray();
            lock (_lines)
            {
                _lines.Clear();
                _lines.AddRange(linesArray);
            }
        }

        public void AddLines(IEnumerable<TLine> lines)
        {
            var linesArray = lines.ToArray();
            lock (_lines)
            {
                _lines.AddRange(linesArray);
            }
        }

        public void ClearLines()
        {
            lock (_lines)
            {
                _lines.Clear();
            }
        }

        public virtual TLine[] GetLines()
        {
            lock (_lines)
            {
                // Returns a copy so callers can iterate without the lock; a hidden model yields an
                // empty array.
                return IsVisible ? _lines.ToArray() : new TLine[0];
            }
        }

        protected override void OnActivate()
        {
            AddRenderer(new RendererLinesGeneric<TLine>(Priorities.Renderers[GetType()], this));

        }

        TScene ISceneModelLines<TScene, TLine>.Scene
        {
            get { return Scene; }
        }
    }
}
