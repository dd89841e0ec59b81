/*
 * Models one item of a viewset template: a frame with a sensor orientation, an order position and
 * a maximum size that the user can rotate in quarter turns. The parameterless and six-argument
 * constructors pass setOnce true and leave the orientation alone. With setOnce false, the first
 * change to the anatomic regions picks a default orientation when that change is an Add leaving
 * exactly one region. Rotation runs through two commands, which are offered in a context menu
 * whose entries bind to them by property name. Several base members are redeclared with public
 * accessors, and the parent is narrowed to ITemplateViewModel.
 */
namespace Evvovik.Exposure.Client.Viewsets.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using VelnoLin.Business.Model.Contracts;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Resources.Properties;
    using VelnoLin.Tools.Types;

    using Evvovik.Exposure.Common.Viewsets;
    using Evvovik.Exposure.Common.Viewsets.Interfaces;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;


    /// <summary>
    /// Denotes a viewset item within a template to be rendered in the UI.
    /// </summary>
    internal sealed class TemplateItemViewModel : InstanceItemViewModel, ITemplateItemViewModel
    {
        /// <summary>
        /// When false, the next anatomic-region change may choose a default SensorOrientation. It
        /// becomes true on that first change, so the choice happens at most once per instance.
        /// </summary>
        private bool _setOnce;

        #region Properties

        public IFenterixUICommand RotateClockwise { get; }
        public IFenterixUICommand RotateCounterClockwise { get; }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateItemViewModel"/> class.
        /// </summary>
        public TemplateItemViewModel()
            : this(string.Empty, SensorOrientation.HorizontalLeft, ViewsetDefinitions.BaseFrame, 0, ViewsetDefinitions.BaseTotalSize, Enumerable.Empty<IAnatomicRegion>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateItemViewModel"/> class.
        /// </summary>
        /// <param name="setOnce">True if page anatomic regions shall be set once, e.g. after being restored from disk.</param>
        public TemplateItemViewModel(bool setOnce)
            : this(string.Empty, SensorOrientation.HorizontalLeft, ViewsetDefinitions.BaseFrame, 0, ViewsetDefinitions.BaseTotalSize, Enumerable.Empty<IAnatomicRegion>(), setOnce)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateItemViewModel"/> class.
        /// </summary>
        public TemplateItemViewModel(string mediaDescriptorLogicalName, SensorOrientation sensorOrientation, Rect frame, int orderPosition, Size maximumSize, IEnumerable<IAnatomicRegion> anatomicRegions)
            : this(mediaDescriptorLogicalName, sensorOrientation, frame, orderPosition, maximumSize, anatomicRegions, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateItemViewModel"/> class.
        /// </summary>
        /// <param name="mediaDescriptorLogicalName">The name of the associated media descriptor, if any (<see langword="null"/>, if there is none).</param>
        /// <param name="sensorOrientation">The orientation of the template for this item of the parent media descriptor design.</param>
        /// <param name="frame">The frame to display this item within the template.</param>
        /// <param name="orderPosition">Denotes the image's tiling position in the user interface.</param>
        /// <param name="maximumSize">The largest possible size of this page within the parent viewset.</param>
        /// <param name="anatomicRegions">The anatomic regions to use for selecting this viewset item.</param>
        /// <param name="setOnce">True if page anatomic regions shall be set once, e.g. after being restored from disk.</param>
        public TemplateItemViewModel(string mediaDescriptorLogicalName, SensorOrientation sensorOrientation, Rect frame, int orderPosition, Size maximumSize, IEnumerable<IAnatomicRegion> anatomicRegions, bool setOnce)
            : base(mediaDescriptorLogicalName, sensorOrientation, frame, orderPosition, Guid.Empty, null, maximumSize, anatomicRegions)
        {
            // The base receives Guid.Empty and null for its two extra arguments. Only setOnce is
            // kept here.
            _setOnce = setOnce;

            // GenerateContextMenu binds its menu entries to these two properties by name, so
            // renaming them changes the binding paths.
            RotateClockwise = new FenterixUICommand(OnRotateClockwise);
            RotateCounterClockwise = new FenterixUICommand(OnRotateCounterClockwise);
        }

        /// <summary>
        /// Builds one rotate entry. The flag picks the header, tooltip and icon for
        /// counterclockwise or clockwise. The Command is bound to path on bindingSource rather than
        /// assigned directly, so WPF looks the command up on that source when it resolves the
        /// binding.
        /// </summary>
        private static MenuItem GenerateMenuItem(object bindingSource, string path, bool rotateCounterClockwise)
        {
            var menuItem = new MenuItem { Header = rotateCounterClockwise ? BasicResources.FrameRotateCommandCCW90 : BasicResources.FrameRotateCommandCW90, ToolTip = rotateCounterClockwise ? BasicResources.FrameRotateCommandCCW90Tooltip : BasicResources.FrameRotateCommandCW90Tooltip };
            var binding = new Binding { Source = bindingSource, Path = new PropertyPath(path) };
            // The icons are loaded from pack URIs in the library, so it has to hold them under
            // these paths when the menu is built.
            var image = new Image { Source = new BitmapImage(new Uri(rotateCounterClockwise ? "pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconRotate_ccw.png" : "pack://application:,,,/Fenterix;component/VelnoLin.Resources/Icons/IconRotate_cw.png")), Height = 20D, Stretch = Stretch.Uniform};
            menuItem.Icon = image;
            // If bindingSource has no property at path, the binding fails and the entry gets no
            // command.
            menuItem.SetBinding(MenuItem.CommandProperty, binding);

            return menuItem;
        }

        private void OnRotateClockwise()
        {
            // The rotation rule itself lives in ClientViewsetExtensions. Assigning through the
            // redeclared property writes base.SensorOrientation.
            SensorOrientation = ClientViewsetExtensions.RotateClockwise(SensorOrientation);
        }

        private void OnRotateCounterClockwise()
        {
            SensorOrientation = ClientViewsetExtensions.RotateCounterClockwise(SensorOrientation);
        }

        #endregion

        #region Overrides of RenderingItemViewModel

        protected override void HandleAnatomicRegionsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Base handling always runs first, even when _setOnce already blocks the defaulting
            // below.
            base.HandleAnatomicRegionsCollectionChanged(sender, e);

            if (_setOnce)
            {
                return;
            }

            // The flag is set before the checks, so a first change that is not a single-region Add
            // also uses up the one chance. For example, an Add that leaves two regions, or a first
            // Remove, keeps the current orientation, and later Adds are ignored.
            _setOnce = true;
            if (AnatomicRegions.Count != 1 || e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                return;
            }

            // For example, on an item built with setOnce false, adding Tooth36 as the sole region
            // sets HorizontalRight, and adding Tooth41 sets VerticalTop.
            switch (AnatomicRegions.First().LogicalName)
            {
                case AnatomicRegionName.Tooth11 :
                case AnatomicRegionName.Tooth12 :
                case AnatomicRegionName.Tooth13 :
                case AnatomicRegionName.Tooth21 :
                case AnatomicRegionName.Tooth22 :
                case AnatomicRegionName.Tooth23 :
                case AnatomicRegionName.Tooth51 :
                case AnatomicRegionName.Tooth52 :
                case AnatomicRegionName.Tooth61 :
                case AnatomicRegionName.Tooth62 :
                {
                    // The teeth in this group default to VerticalBottom.
                    SensorOrientation = SensorOrientation.VerticalBottom;
                    break;
                }
                // This group defaults to HorizontalRight.
                case AnatomicRegionName.Tooth24 :
                case AnatomicRegionName.Tooth25 :
                case AnatomicRegionName.Tooth26 :
                case AnatomicRegionName.Tooth27 :
                case AnatomicRegionName.Tooth28 :
                case AnatomicRegionName.Tooth34 :
                case AnatomicRegionName.Tooth35 :
                case AnatomicRegionName.Tooth36 :
                case AnatomicRegionName.Tooth37 :
                case AnatomicRegionName.Tooth38 :
                case AnatomicRegionName.Tooth63 :
                case AnatomicRegionName.Tooth64 :
                case AnatomicRegionName.Tooth65 :
                case AnatomicRegionName.Tooth73 :
                case AnatomicRegionName.Tooth74 :
                case AnatomicRegionName.Tooth75 :
                {
                    SensorOrientation = SensorOrientation.HorizontalRight;
                    break;
                }
                // This group defaults to VerticalTop.
                case AnatomicRegionName.Tooth31 :
                case AnatomicRegionName.Tooth32 :
                case AnatomicRegionName.Tooth33 :
                case AnatomicRegionName.Tooth41 :
                case AnatomicRegionName.Tooth42 :
                case AnatomicRegionName.Tooth43 :
                case AnatomicRegionName.Tooth71 :
                case AnatomicRegionName.Tooth72 :
                case AnatomicRegionName.Tooth81 :
                case AnatomicRegionName.Tooth82 :
                {
                    SensorOrientation = SensorOrientation.VerticalTop;
                    break;
                }
                case AnatomicRegionName.Tooth14 :
                case AnatomicRegionName.Tooth15 :
                case AnatomicRegionName.Tooth16 :
                case AnatomicRegionName.Tooth17 :
                case AnatomicRegionName.Tooth18 :
                case AnatomicRegionName.Tooth44 :
                case AnatomicRegionName.Tooth45 :
                case AnatomicRegionName.Tooth46 :
                case AnatomicRegionName.Tooth47 :
                case AnatomicRegionName.Tooth48 :
                case AnatomicRegionName.Tooth53 :
                case AnatomicRegionName.Tooth54 :
                case AnatomicRegionName.Tooth55 :
                case AnatomicRegionName.Tooth83 :
                case AnatomicRegionName.Tooth84 :
                case AnatomicRegionName.Tooth85 :
                {
                    // The teeth in this group default to HorizontalLeft.
                    SensorOrientation = SensorOrientation.HorizontalLeft;
                    break;
                }
                default:
                {
                    // A region name outside the four groups throws here. By then _setOnce is
                    // already true and the base handler has run.
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        public new ITemplateViewModel Parent
        {
            // This is a hard cast. A non-null base Parent of another type throws
            // InvalidCastException, while null passes through.
            get => (ITemplateViewModel)base.Parent;
            set => base.Parent = value;
        }

        /// <summary>
        /// This and the redeclared members below forward reads and writes straight to the base
        /// members, which makes them settable through this type.
        /// </summary>
        public new string MediaDescriptorLogicalName
        {
            get => base.MediaDescriptorLogicalName;
            set => base.MediaDescriptorLogicalName = value;
        }

        public new SensorOrientation SensorOrientation
        {
            get => base.SensorOrientation;
            set => base.SensorOrientation = value;
        }

        public new Rect Frame
        {
            get => base.Frame;
            set => base.Frame = value;
        }

        public new int OrderPosition
        {
            get => base.OrderPosition;
            set => base.OrderPosition = value;
        }

        public new ImageSource SensorGuidance
        {
            get => base.SensorGuidance;
            set => base.SensorGuidance = value;
        }

        public new Size MaximumSize
        {
            get => base.MaximumSize;
            set => base.MaximumSize = value;
        }

        /// <inheritdoc/>
        public override void GenerateContextMenu(object source, bool recreate)
        {
            // An existing menu is kept unless recreate is true.
            if (!(ContextMenu is null) && !recreate)
            {
                return;
            }

            // With a null source the entries bind to this instance. Any other source needs
            // properties named RotateClockwise and RotateCounterClockwise for the commands to
            // resolve.
            var bindingSource = source ?? this;
            var contextMenuItems = new ContextMenu();

            contextMenuItems.Items.Add(GenerateMenuItem(bindingSource, nameof(RotateClockwise), false));
            contextMenuItems.Items.Add(GenerateMenuItem(bindingSource, nameof(RotateCounterClockwise), true));

            // The menu is replaced as a whole, so entries from an earlier call are dropped when
            // recreate is true.
            ContextMenu = contextMenuItems;
        }

        #endregion

        #region Implementation of IInstanceItemViewModel

        IInstanceViewModel IInstanceItemViewModel.Parent
        {
            get => Parent;
            // Assigning a parent that is not an ITemplateViewModel through this interface throws
            // InvalidCastException. Null is allowed.
            set => Parent = (ITemplateViewModel)value;
        }

        #endregion

        #region Overrides of RenderingItemViewModel

        /// <inheritdoc/>
        IRenderingViewModel IRenderingItemViewModel.Parent 
        { 
            get => Parent; 
            // Same narrowing as the IInstanceItemViewModel version: a parent of another type
            // throws InvalidCastException on assignment.
            set => Parent = (ITemplateViewModel)value; 
        }

        #endregion
    }
}
