/*
 * Base for density sources that compute a luminosity range in the background and notify waiting
 * callers once it is ready. Callbacks registered before MarkComputationFinished are queued, and
 * later ones run at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    public abstract class DensityProviderBase : IDensityProvider
    {
        /// <summary>
        /// Pending callbacks; this list is also the lock object that guards the finished flag.
        /// </summary>
        private readonly List<Action> _finishedHandlers;
        public double MinLuminosity { get; private set; }
        public double MaxLuminosity { get; private set; }
        public bool IsComputationFinished { get; private set; }
        public abstract bool IsValidPosition(Point projectionPosition);
        public abstract Pixel GetPixelValue(Point projectionPosition);

        /// <summary>
        /// The flag check and the enqueue share one lock, so a registration racing with completion
        /// is either run now or drained later, never lost.
        /// </summary>
        public void InvokeWhenComputationFinishedOrReady(Action del)
        {
            lock (_finishedHandlers)
            {
                if (IsComputationFinished)
                {
                    del();
                }
                else
                {
                    _finishedHandlers.Add(del);
                }
            }
        }

        public void CleanupFinishedHandler(Action del)
        {
            lock (_finishedHandlers)
            {
                if (_finishedHandlers.Contains(del))
                {
                    _finishedHandlers.Remove(del);
                }
            }
        }

        protected DensityProviderBase()
        {
            _finishedHandlers = new List<Action>();
        }

        protected void MarkComputationFinished(double minLuminosity, double maxLuminosity)
        {
            // The range is set before the flag is raised, so callbacks read the final values.
            MinLuminosity = minLuminosity;
            MaxLuminosity = maxLuminosity;

            List<Action> finishedHandlers;
            lock (_finishedHandlers)
            {
                IsComputationFinished = true;
                // The handlers are copied and cleared under the lock, then run outside it, so they
                // don't block other registrations.
                finishedHandlers = new List<Action>(_finishedHandlers);
                _finishedHandlers.Clear();
            }

            foreach (Action action in finishedHandlers)
            {
                action();
            }
        }
    }
}
