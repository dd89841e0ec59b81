namespace Evvovik.Business.MediaDisplay
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.Export;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.Viewset;
    using VelnoLin.Shell.Contracts.Layout;
    using VelnoLin.Shell.Contracts.UserInput;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
    using VelnoLin.Tools.Extensions.Progress;
    using VelnoLin.Tools.Extensions.Progress.Contracts;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Tools.Types;
    using Evvovik.Business.MediaDisplay.Contracts;
    using Evvovik.MediaDisplay.Resources.Properties;
    using Evvovik.Sidexis.Business.Common;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
    using Evvovik.Sidexis.Business.Common.MediaWorkspace;
    using Evvovik.Sidexis.Business.Common.Tools;
    using Evvovik.Sidexis.Business.Common.Viewsets;

    /// <inheritdoc cref="ILightDeskWorkspaceModel"/>
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        #region Implementation of CreateViewsetScan

        private ViewsetWorkspaceHelperDto GetViewsetInfo(object data)
        {
            var viewset = new ViewsetWorkspaceHelperDto();
            // Any existing viewset information is discarded when the tree has children, so the
            // list holds only the info rebuilt here.
            if (RepresentationTree.Children.Count != 0)
                ViewsetInformation.Clear();

            ViewsetInformation.Add(viewset);

            var viewsetContainer = GetViewsetContainers().FirstOrDefault();

            // With no viewset container, the info stays empty, with no guids set, but it is still
            // registered in ViewsetInformation.
            if (viewsetContainer == null)
                return viewset;

            var frameGuidsForViewset = new List<Guid>();

            // Collects the guids of every frame in the container's subtree, in traversal order.
            // Nodes holding placeholders have no frame and are skipped.
            viewsetContainer.Traverse(
                                      (treeNode, input, output) =>
                                      {
                                          if (treeNode.Data.Frame != null)
                                              frameGuidsForViewset.Add(treeNode.Data.Frame.Guid);
                                      },
                                      frameGuidsForViewset,
                                      frameGuidsForViewset);

            // With no frames and no placeholders, the info stays empty, so an empty viewset is not
            // tied to the container's guid.
            if (!frameGuidsForViewset.Any() && !Placeholders.Any())
                return viewset;

            viewset.FrameGuids = frameGuidsForViewset;
            viewset.ViewsetGuid = viewsetContainer.Data.Model.Guid;
            return viewset;
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// only one container, which contains all frames as childrens
        /// </summary>
        protected TreeNode<LightDeskMediaData> RepresentationTree { get; }

        /// <summary>
        /// Internal use: Provides the ability to create new lightdesk instances for open tasks.
        /// </summary>
        protected Func<LightDeskWorkspaceModel> LightDeskWorkspaceFactory { get; }

        /// <see cref="IFenterixEventAggregator"/>
        protected IFenterixEventAggregator EventAggregator { get; }

        /// <see cref="ILayoutManager"/>
        protected ILayoutManager LayoutManager { get; }

        /// <see cref="IProgressSequence"/>
        protected Func<IProgressSequence> ProgressSequenceFactory { get; }

        /// <see cref="IViewsetQueryService"/>
        protected IViewsetQueryService ViewsetQueryService { get; }

        /// <see cref="IViewsetRepository"/>
        protected IViewsetRepository ViewsetRepository { get; }

        /// <see cref="IViewsetChangedBroker"/>
        protected IViewsetChangedBroker ViewsetChangedBroker { get; }

        /// <summary>
        /// <see cref="IUserInputController"/>
        /// </summary>
        protected IUserInputController UserInputController { get; }

        /// <see cref="INotifyPropertyChangedListener"/>
        protected INotifyPropertyChangedListener MaximizedFrameChangeListener { get; }

        /// <summary>
        /// External Dependency for layouting this workspace
        /// <see cref="LayoutConstraint"/>
        /// <see cref="ILayoutTask"/>
        /// </summary>
        protected List<LayoutConstraint> LayoutConstraints { get; }

        /// <summary>
        /// Container holding a reference to <see cref="ILayoutTable"/> or <see cref="ILayoutOverlay"/>
        /// </summary>
        protected LayoutableView LightDeskWorkspaceView { get; set; }

        /// <summary>
        /// indicating that the <see cref="LightDeskWorkspaceView"/> is not the true <see cref="ILayoutTable"/>
        /// </summary>
        protected bool IsLayoutTableViewInRegistration { get; set; }

        /// <summary>
        /// switch informs other objects that the workspace is now requesting or executing a layout
        /// </summary>
        protected bool IsLayoutOngoing
        {
            get => _isLayoutOngoing;
            set
            {
                // Assigning the same value does nothing, so the debug log only records real
                // changes.
                if (value == _isLayoutOngoing) return;
                _isLayoutOngoing = value;
                Logger.DebugFormat($"Set {nameof(IsLayoutOngoing)} to {value}.");
            }
        }

        /// <summary>
        /// information about the state before the maximization of frames
        /// </summary>
        protected MaximizedFrameInfo RestoreMaximizedFrameInfo { get; set; }

        /// <summary>
        /// decides if <see cref="ILightDeskWorkspaceModel.AutoRequestLayout"/> takes effect
        /// </summary>
        protected bool ProtectedAutoRequestLayout { get; set; }

        /// <summary>
        /// LightDesk layout template used for layout calculations
        /// Behavior is influenced by <see cref="ILightDeskWorkspaceModel.SideExtendWithoutPlaceholders"/>
        /// and <see cref="ILightDeskWorkspaceModel.SideExtendIncomplete"/>
        /// </summary>
        protected ILightDeskLayoutTemplate ProtectedLayoutTemplate { get; set; }

        /// <inheritdoc cref="Placeholders" />
        protected ChangeActionList<IPlaceholderModel> ProtectedPlaceholders { get; }

        /// <see cref="CurrentPlaceholder" />
        protected IPlaceholderModel ProtectedCurrentPlaceholder { get; set; }

        /// <see cref="DefaultVisibleSize" />
        protected Size ProtectedVisibleSize { get; set; }

        /// <see cref="IsClosing" />
        protected bool ProtectedIsClosing { get; set; }

        /// <see cref="IMediaWorkspaceModel.IsOverlayInUse" />
        protected bool ProtectedIsOverlayInUse { get; set; }

        /// <see cref="LayoutState" />
        protected LayoutState ProtectedLayoutState { get; set; }

        /// <see cref="MaximizedFrame" />
        protected IMediaFrameModel ProtectedMaximizedFrame { get; set; }

        /// <see cref="PrototypeExternalDependency" />
        protected IMediaWorkspacePrototypeExternalDependency ProtectedPrototypeExternalDependency { get; set; }

        /// <see cref="InstanceExternalDependency" />
        protected IMediaWorkspaceInstanceExternalDependency ProtectedInstanceExternalDependency { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// the frame that is currently maximized
        /// </summary>
        public IMediaFrameModel MaximizedFrame
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedMaximizedFrame;
                }
            }
            protected set
            {
                // The comparison and the assignment happen under the lock, but the event is raised
                // outside it, so that handlers which read MaximizedFrame do not run while the lock
                // is held.
                lock (Lock)
                {
                    if (value == ProtectedMaximizedFrame) return;
                    ProtectedMaximizedFrame = value;
                }

                this.RaisePropertyChanged(() => MaximizedFrame);
            }
        }

        /// <see cref="IMediaWorkspacePrototypeExternalDependency" />
        public IMediaWorkspacePrototypeExternalDependency PrototypeExternalDependency
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedPrototypeExternalDependency;
                }
            }
            protected set
            {
                lock (Lock)
                {
                    ProtectedPrototypeExternalDependency = value;
                }
            }
        }

        /// <see cref="IMediaWorkspaceInstanceExternalDependency" />
        public IMediaWorkspaceInstanceExternalDependency InstanceExternalDependency
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedInstanceExternalDependency;
                }
            }
            protected set
            {
                lock (Lock)
                {
                    ProtectedInstanceExternalDependency = value;
                }
            }
        }

        /// <inheritdoc />
        public override IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo
        {
            get
            {
                bool isLayoutOngoing;
                // The flag is read under the lock, and the base info is fetched after the lock is
                // released.
                lock (Lock)
                {
                    isLayoutOngoing = IsLayoutOngoing;
                }

                // While a layout is running, frame bounds may be changing, so an empty sequence is
                // returned instead of the base info.
                if (!isLayoutOngoing)
                    return base.ExportableImageViewInfo;

                Logger.Debug("Get ExportableImageViewInfo in IsLayoutOngoing");
                return Enumerable.Empty<ExportableImageViewInfo>();
            }
        }

        #endregion

        #region Protected Properties with Initializer

        /// <summary>
        /// information about the viewsets of this workspace
        /// </summary>
        protected IList<ViewsetWorkspaceHelperDto> ViewsetInformation { get; } = new List<ViewsetWorkspaceHelperDto>();

        /// <summary>
        /// lock object for processing
        /// </summary>
        protected object ProcessLock { get; } = new object();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new lightdesk workspace.
        /// </summary>
        public LightDeskWorkspaceModel(
            SidexisMediaWorkspaceBaseDIArgs mediaBaseDiArgs,
            Func<LightDeskWorkspaceModel> lightDeskWorkspaceFactory,
            IFenterixEventAggregator eventAggregator,
            ILayoutManager layoutManager,
            Func<IProgressSequence> progressSequenceFactory,
            IViewsetQueryService viewsetQueryService,
            IViewsetRepository viewsetRepository,
            IViewsetChangedBroker viewsetChangedBroker,
            IUserInputController userInputController,
            INotifyPropertyChangedListener maximizedFrameChangeListener,
            ILightDeskLayoutTemplate defaultTemplate,
            IMediaFrameVolProjectionMapper mediaFrameVolProjectionMapper,
            IMediaManager mediaManager,
            ViewsetScanModelFinder viewsetScanModelFinder)
            : base(mediaBaseDiArgs, mediaFrameVolProjectionMapper, mediaManager, viewsetScanModelFinder, "Lightdesk", "Evvovik", Resources.LightDeskFriendlyTypeName)
        {
            LightDeskWorkspaceFactory = lightDeskWorkspaceFactory;
            EventAggregator = eventAggregator;
            LayoutManager = layoutManager;
            ProgressSequenceFactory = progressSequenceFactory;
            ViewsetQueryService = viewsetQueryService;
            ViewsetRepository = viewsetRepository;
            ViewsetChangedBroker = viewsetChangedBroker;
            UserInputController = userInputController;
            MaximizedFrameChangeListener = maximizedFrameChangeListener;

            RepresentationTree = new TreeNode<LightDeskMediaData> { Data = new LightDeskMediaData() };
            // Any change to the placeholder list raises PropertyChanged for Placeholders.
            ProtectedPlaceholders = new ChangeActionList<IPlaceholderModel>(() => this.RaisePropertyChanged(() => Placeholders));
            LayoutConstraints = new List<LayoutConstraint>();

            // Layout starts in the Completed state with automatic layout requests enabled.
            ProtectedAutoRequestLayout = true;
            ProtectedLayoutState = LayoutState.Completed;
            ProtectedVisibleSize = DefaultVisibleSize;
            ProtectedLayoutTemplate = defaultTemplate;

            // Subscribes to the viewset broker. The handler stays attached for as long as the
            // broker keeps this instance.
            ViewsetChangedBroker.Changed += HandleViewsetChanged;
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Calculates the permutation <see cref="IDictionary{TKey,TValue}"/> of a viewset's leaves from the specified transposition information <see cref="IDictionary{TKey,TValue}"/>.
        /// Transposition information contains a mapping of old order position to new order position, specifying which frame should end up where, thus all the frames (or rather their order positions) are swapped around.
        /// </summary>
        /// <param name="expandedViewset"></param>
        /// <param name="transpositions"></param>
        /// <returns>a summary of all the switches between the positions in the form of Dictionary(oldOrderPosition, newOrderPosition)</returns>
        private static IDictionary<int, int> CalculatePermutation(ExpandedViewset expandedViewset, IDictionary<int, int> transpositions)
        {
            // Result maps each leaf's old order position to its new one, grouped cycle by cycle.
            // Positions run from 1 to media count plus placeholder count, and every position ends
            // up as a key exactly once.
            var permutation = new Dictionary<int, int>();
            var elements = new HashSet<int>();

            for (var i = 1; i <= expandedViewset.Media.Count + expandedViewset.Placeholders.Count; i++)
                elements.Add(i);

            // Each pass of the outer loop closes one cycle. A position left out of the
            // transpositions becomes a fixed point (n -> n), so positions that are not moved still
            // get an entry.
            while (elements.Any())
            {
                var permutationInformation = new List<Tuple<int, int>>();

                var directionFlag = true;

                // Follow the chain from the first transposition until the last target equals the
                // first source. Example: {1->3, 3->2} gives 1->3, 3->2 and then the closing 2->1,
                // which is the cycle 1->3->2->1.
                while (directionFlag)
                {
                    var additonFlag = false;
                    Tuple<int, int> transposition = null;

                    if (transpositions.Any())
                    {
                        var lastTransposition = permutationInformation.LastOrDefault();

                        // The first step of a cycle starts from whichever transposition the
                        // dictionary yields first. Because transpositions are removed as they are
                        // used, each cycle starts from an unvisited entry.
                        if (lastTransposition == null) //1st run, just one index
                        {
                            var next = transpositions.First();
                            transposition = new Tuple<int, int>(next.Key, next.Value);
                        }
                        else
                        {
                            if (transpositions.TryGetValue(lastTransposition.Item2, out var outValue)) //maximum capacity is 1, there can only be 1 solution
                            {
                                transposition = new Tuple<int, int>(lastTransposition.Item2, outValue);
                            }
                            else //reverse parse to find the next order position value that matches to the first order position value
                            {
                                // The forward chain ended, so the cycle is extended backwards: the
                                // code looks for a transposition whose target is the cycle's first
                                // source and prepends it.
                                outValue = permutationInformation.First().Item1;
                                var next = transpositions.Where(info => info.Value == outValue).ToList();
                                if (next.Any())
                                {
                                    // A second entry pointing at the same position would send two
                                    // frames to one slot, so that input is rejected.
                                    if (next.Count > 1)
                                        throw new FenterixInvalidDataException($"The permutation information contains more than one entry with value {outValue}.");

                                    transposition = new Tuple<int, int>(next[0].Key, outValue);
                                    additonFlag = true;
                                }
                            }

                            // Neither a forward nor a backward step exists, so the cycle is closed
                            // by mapping the last target back to the first source. This also
                            // covers a transposition that was only given one way.
                            if (transposition == null)
                            {
                                transposition = new Tuple<int, int>(lastTransposition.Item2, permutationInformation.First().Item1);
                            }
                        }
                    }
                    else
                    {
                        // All transpositions are used up. Remaining positions become fixed points,
                        // or the chain is closed back to its start.
                        var lastTransposition = permutationInformation.LastOrDefault();

                        if (lastTransposition == null) //1st run
                        {
                            var next = elements.First();
                            transposition = new Tuple<int, int>(next, next);
                        }
                        else
                        {
                            transposition = new Tuple<int, int>(lastTransposition.Item2, permutationInformation.First().Item1);
                        }
                    }

                    // Consuming the entry keeps transpositions.First() from returning a
                    // transposition that was already placed in a cycle.
                    transpositions.Remove(transposition.Item1);

                    if (additonFlag)
                    {
                        permutationInformation.Insert(0, new Tuple<int, int>(transposition.Item1, transposition.Item2)); // so that transpositions.First() always gets the absolute first transposition
                    }
                    else
                    {
                        permutationInformation.Add(new Tuple<int, int>(transposition.Item1, transposition.Item2));
                    }

                    // Removing the source marks it as placed. The outer loop ends once every
                    // position from 1 to n has been removed.
                    elements.Remove(transposition.Item1);

                    // A closing step always satisfies this check, so the inner loop only ends
                    // after a closing step.
                    if (permutationInformation.First().Item1 == permutationInformation.Last().Item2)
                        directionFlag = false;
                }

                // Dictionary.Add throws on a duplicate key. This relies on each source position
                // occurring in only one cycle.
                foreach (var info in permutationInformation)
                {
                    permutation.Add(info.Item1, info.Item2);
                }
            }

            return permutation;
        }

        /// <summary>
        /// Calculates the rescaled <see cref="System.Windows.Size"/> from a given size mixed with the factor of the delta parameter.
        /// Use this method to get a size of a captured mediaFrame that is delta percent bigger or smaller then the desired size.
        /// </summary>
        /// <param name="size">the size that should be adapted</param>
        /// <param name="delta">the delta parameter lets you specify how much higher or lower the returned size should be from the delivered size. (can be positive and negative percentage value)</param>
        /// <returns>a size that holds the new height and width values</returns>
        private static Size CalculateRescaledSize(Size size, double delta)
        {
            // delta is a fraction, so 0.1 grows the size by 10% and -0.1 shrinks it by 10%.
            var factor = 1 + delta;

            // When shrinking would break a minimum, the factor is raised just enough that both
            // minimums hold. Example: with a minimum width of 100, a width of 200 and delta -0.6,
            // the factor becomes 0.5 instead of 0.4.
            if (factor < 1 && (size.Width * factor < SharedProperties.MinMediaFrameWidth || size.Height * factor < SharedProperties.MinMediaFrameHeight))
            {
                factor = Math.Max(SharedProperties.MinMediaFrameWidth / size.Width, SharedProperties.MinMediaFrameHeight / size.Height);
            }
            else if (factor > 1 && (size.Width * factor > SharedProperties.MaxMediaFrameWidth || size.Height * factor > SharedProperties.MaxMediaFrameHeight))
            {
                // When growing would break a maximum, the factor is lowered to the largest value
                // that keeps both dimensions within their maximums.
                factor = Math.Min(SharedProperties.MaxMediaFrameWidth / size.Width, SharedProperties.MaxMediaFrameHeight / size.Height);
            }
            else if (double.IsNaN(factor))
            {
                factor = 1;
            }

            return new Size(size.Width * factor, size.Height * factor);
        }


        /// <summary>
        /// Generates important information for the update process of the layout constraints.
        /// </summary>
        /// <param name="expandedViewset"></param>
        /// <param name="leaves"></param>
        /// <param name="permutation"></param>
        /// <returns>
        /// A dictionary over which we traverse during the layout process, a container explaining what to erase and the updated layout constraints.
        /// See the Item1, Item2 and Item3 descriptions at the definition of the return type to see what that means.
        /// </returns>
        private static Tuple<IDictionary<int, Tuple<int, LayoutConstraint>>, IList<LayoutConstraint>, IList<LayoutConstraint>> CreateSwapUpdateData(
            ExpandedViewset expandedViewset, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, IEnumerable<KeyValuePair<int, int>> permutation)
        {
            // For each swap, records the old position mapped to (new position, rebuilt
            // constraint), consumed by ExecuteSwapUpdate.
            var constraintUpdateDict = new Dictionary<int, Tuple<int, LayoutConstraint>>();
            var constraintsToDelete = new List<LayoutConstraint>();
            var updatedLayoutConstraints = new List<LayoutConstraint>();

            foreach (var (firstOrderPosition, secondOrderPosition) in permutation)
            {
                // Every source position must be a key in leaves, or the indexer throws. The target
                // may have no leaf, in which case the bounds come from the viewset.
                var firstFrame = leaves[firstOrderPosition];
                var secondFrame = leaves.ContainsKey(secondOrderPosition) ? leaves[secondOrderPosition] : null;

                var firstLayoutConstraint = firstFrame.Data.Constraint;
                var secondLayoutConstraint = secondFrame?.Data.Constraint;

                Guid itemGuid;
                // A leaf without a constraint has never been laid out, so the guid is taken from
                // its placeholder or frame.
                if (firstLayoutConstraint == null)
                {
                    itemGuid = firstFrame.Data.RepresentsPlaceholder() ? firstFrame.Data.Placeholder.Guid :
                                   firstFrame.Data.Frame.Guid;
                }
                else
                {
                    // The old constraint is collected for removal rather than edited, so that the
                    // LayoutConstraints list raises an update when it is replaced.
                    constraintsToDelete.Add(firstLayoutConstraint); // adding so that it can be used later to execute an update event on the LayoutConstraints list
                    itemGuid = firstLayoutConstraint.ItemGuid;
                }

                Rect boundingBox;
                // The target has no live constraint, so the bounds come from the viewset's stored
                // media or placeholder constraints. Either dictionary must contain the position,
                // or the indexer throws.
                if (secondLayoutConstraint == null)
                {
                    boundingBox = expandedViewset.MediaConstraints.ContainsKey(secondOrderPosition) ?
                                      expandedViewset.MediaConstraints[secondOrderPosition].BoundingBox :
                                      expandedViewset.PlaceholderConstraints[secondOrderPosition].BoundingBox;
                }
                else
                {
                    // The item takes over the target slot's bounds, which is what moves the frame
                    // to its new place.
                    boundingBox = new Rect(secondLayoutConstraint.BoundingBox.Location, secondLayoutConstraint.BoundingBox.Size);
                }

                var newLayoutConstraint = new LayoutConstraint(itemGuid, boundingBox);

                updatedLayoutConstraints.Add(newLayoutConstraint);

                constraintUpdateDict.Add(firstOrderPosition, new Tuple<int, LayoutConstraint>(secondOrderPosition, newLayoutConstraint));
            }

            return new Tuple<IDictionary<int, Tuple<int, LayoutConstraint>>, IList<LayoutConstraint>, IList<LayoutConstraint>>(constraintUpdateDict, constraintsToDelete, updatedLayoutConstraints);
        }

        /// <summary>
        /// Executes the swap update process for the mediaDisplay internal data so that all layoutConstraints refer to the correct mediaFrame.
        /// It also removes old layoutConstraints and inserts new ones, that contain the correct bounding boxes.
        /// </summary>
        /// <param name="layoutConstraints"></param>
        /// <param name="leaves"></param>
        /// <param name="updateData"></param>
        private static void ExecuteSwapUpdate(ICollection<LayoutConstraint> layoutConstraints, IDictionary<int, TreeNode<LightDeskMediaData>> leaves, Tuple<IDictionary<int, Tuple<int, LayoutConstraint>>, IList<LayoutConstraint>, IList<LayoutConstraint>> updateData)
        {
            // All new constraints were built before this loop from the state before the swap, so
            // overwriting leaf data here cannot affect bounds that are still needed.
            foreach (var (firstOrderPosition, (secondOrderPosition, newConstraint)) in updateData.Item1)
            {
                leaves[firstOrderPosition].Data.AdditionalData[KeyAdditionalDataOrderPosition] =
                    secondOrderPosition;

                if (leaves[firstOrderPosition].Data.RepresentsPlaceholder())
                {
                    // Placeholders keep their own order position, which has to stay in sync with
                    // the leaf's additional data.
                    leaves[firstOrderPosition].Data.Placeholder.OrderPosition = secondOrderPosition;
                }

                leaves[firstOrderPosition].Data.Constraint = newConstraint;
            }

            // Old constraints are removed before the new ones are added, so the list never holds
            // two constraints for one item.
            foreach (var constraint in updateData.Item2)
            {
                layoutConstraints.Remove(constraint);
            }

            layoutConstraints.AddRange(updateData.Item3);
        }

        #endregion
    }
}
