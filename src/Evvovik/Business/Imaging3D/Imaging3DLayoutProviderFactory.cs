/*
 * Turns a layout mode into a new layout provider by looking the mode up in a static table of
 * builder delegates. The table is filled once, in the static constructor, and is shared by every
 * factory instance. Each instance holds only the four dependencies that it passes to whichever
 * builder is chosen. The spline factory and the property-changed listener reach only the Galaxis
 * builder; the ceph and MPR builders use just the frame factory and the logger.
 */
using System;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Factory class to create Imaging3D ILayoutProvider
    /// </summary>
    public class Imaging3DLayoutProviderFactory : IImaging3DLayoutProviderFactory
    {
        #region Private variables

        /// <summary>
        /// Passed to every builder in the table.
        /// </summary>
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly ILoggerService _loggerService;
        private ISplineComputationFactory _splineComputationFactory;
        /// <summary>
        /// Maps each layout mode to a builder; a mode missing here makes Create throw
        /// KeyNotFoundException.
        /// </summary>
        private static IDictionary<Imaging3DLayoutModus, Func<ISidexisMediaFrameFactory, ISplineComputationFactory, INotifyPropertyChangedListener, ILoggerService, IImaging3DLayoutProvider<IImaging3DLayout>>> _configuration;

        #endregion

        /// <summary>
        /// Runs once before the type is first used, so all instances read the same four entries:
        /// Galaxis, the two ceph modes and MPR.
        /// </summary>
        static Imaging3DLayoutProviderFactory()
        {
            // The two ceph modes differ only by swapping the coronal and sagittal rectangles
            // between ceph and slice.
            _configuration = new Dictionary<Imaging3DLayoutModus, Func<ISidexisMediaFrameFactory, ISplineComputationFactory, INotifyPropertyChangedListener, ILoggerService, IImaging3DLayoutProvider<IImaging3DLayout>>>()
            {
                {
                    Imaging3DLayoutModus.Galaxis,
                    (factory, splineFactory, notifyPropertyChangedListener, loggerService) => new GalaxisLayoutProvider(splineFactory,factory,notifyPropertyChangedListener,loggerService)                                                                   
                },
                {
                    Imaging3DLayoutModus.CephApPa,
                    (factory, splineFactory, notifyPropertyChangedListener, loggerService) => new CephLayoutProvider(factory, loggerService, OrientedRectangle.Coronal, OrientedRectangle.Sagittal)
                },
                {
                    Imaging3DLayoutModus.CephLateral,
                    (factory, splineFactory, notifyPropertyChangedListener, loggerService) => new CephLayoutProvider(factory, loggerService, OrientedRectangle.Sagittal, OrientedRectangle.Coronal)
                },
                {
                    Imaging3DLayoutModus.Mpr,
                    (factory, splineFactory, notifyPropertyChangedListener, loggerService) => new MprLayoutProvider(factory, loggerService)
                },
            };
        }

        /// <summary>
        /// Only stores the dependencies; no provider is built until Create is called, and the same
        /// four are reused for every provider this instance makes.
        /// </summary>
        public Imaging3DLayoutProviderFactory(ISidexisMediaFrameFactory mediaFrameFactory, 
                                              ISplineComputationFactory splineComputationFactory, 
                                              INotifyPropertyChangedListener notifyPropertyChangedListener,
                                              ILoggerService loggerService)
        {
            _splineComputationFactory = splineComputationFactory;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _loggerService = loggerService;
            _mediaFrameFactory = mediaFrameFactory;
        }

        /// <summary>
        /// For CephApPa the builder passes coronal as ceph and sagittal as slice, so the new
        /// provider's Modus comes out as CephApPa again; CephLateral swaps them and yields
        /// CephLateral.
        /// </summary>
        public IImaging3DLayoutProvider<IImaging3DLayout> Create(Imaging3DLayoutModus imaging3DLayoutModus)
        {
            // Every call builds a new provider, so layout providers are never shared between
            // callers.
            return _configuration[imaging3DLayoutModus](_mediaFrameFactory, _splineComputationFactory, _notifyPropertyChangedListener, _loggerService);
        }
    }
}
