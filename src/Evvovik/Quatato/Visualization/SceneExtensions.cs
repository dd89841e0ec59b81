/*
 * Holds a process-wide maximum render size behind a lock and narrows it to what both the
 * configuration and the rendering engine allow.
 */
using System.Windows;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Renderers;

namespace Evvovik.Quatato.Visualization
{
    public static class SceneExtensions
    {
        private static Size maximumRenderSize;
        private static readonly object maximumRenderSizeLock = new object();

        public static Size MaximumRenderSize
        {
            get
            {
                lock (maximumRenderSizeLock)
                {
                    return maximumRenderSize;
                }
            }
            private set
            {
                lock (maximumRenderSizeLock)
                {
                    maximumRenderSize = value;
                }
            }
        }

        /// <summary>
        /// Takes the minimum of each component: config 4096x4096 and engine 8192x2048 give
        /// 4096x2048. Until this runs, the size keeps the default value of 0x0.
        /// </summary>
        public static void AdaptMaximumRenderSize(Size maxEngineSize)
        {
            MaximumRenderSize = new Size(
                System.Math.Min(PresentationConfiguration.MaximumRenderSizeFromConfig.Width, maxEngineSize.Width),
                System.Math.Min(PresentationConfiguration.MaximumRenderSizeFromConfig.Height, maxEngineSize.Height));
        }
    }
}
