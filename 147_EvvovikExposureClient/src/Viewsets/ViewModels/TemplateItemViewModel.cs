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
            : this(string.Empty, SensorOrientation.ToothRight, ViewsetDefinitions.BaseFrame, 0, ViewsetDefinitions.BaseTotalSize, Enumerable.Empty<IAnatomicRegion>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateItemViewModel"/> class.
        /// </summary>
        /// <param name="setOnce">True if page anatomic regions shall be set once, e.g. after being restored from disk.</param>
        public TemplateItemViewModel(bool setOnce)
            : this(string.Empty, SensorOrientation.ToothRight, ViewsetDefinitions.BaseFrame, 0, ViewsetDefinitions.BaseTotalSize, Enumerable.Empty<IAnatomicRegion>(), setOnce)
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
            // When setOnce is true, the one-time default from the regions is skipped. This is the
            // case for every constructor except the one taking setOnce explicitly, and for that
            // one only when it is passed false.
            _setOnce = setOnce;

            RotateClockwise = new FenterixUICommand(OnRotateClockwise);
            RotateCounterClockwise = new FenterixUICommand(OnRotateCounterClockwise);
        }

        private static MenuItem GenerateMenuItem(object bindingSource, string path, bool rotateCounterClockwise)
        {
            var menuItem = new MenuItem { Header = rotateCounterClockwise ? BasicResources.FrameRotateCommandCCW90 : BasicResources.FrameRotateCommandCW90, ToolTip = rotateCounterClockwise ? BasicResources.FrameRotateCommandCCW90Tooltip : BasicResources.FrameRotateCommandCW90Tooltip };
            // The Command is bound by property path rather than assigned directly, so it resolves
            // against whatever source the menu was generated for.
            var binding = new Binding { Source = bindingSource, Path = new PropertyPath(path) };
            // The icons are loaded from pack URIs in the resources assembly, so that assembly has
            // to be loadable when the menu is built.
            var image = new Image { Source = new BitmapImage(new Uri(rotateCounterClockwise ? "pack://application:,,,/VelnoLin.Resources;component/Icons/IconRotate_ccw.png" : "pack://application:,,,/VelnoLin.Resources;component/Icons/IconRotate_cw.png")), Height = 20D, Stretch = Stretch.Uniform};
            menuItem.Icon = image;
            menuItem.SetBinding(MenuItem.CommandProperty, binding);

            return menuItem;
        }

        private void OnRotateClockwise()
        {
            // Each click rotates one step clockwise from the current orientation, and the result
            // replaces it.
            SensorOrientation = ClientViewsetExtensions.RotateClockwise(SensorOrientation);
        }

        private void OnRotateCounterClockwise()
        {
            SensorOrientation = ClientViewsetExtensions.RotateCounterClockwise(SensorOrientation);
        }

        #endregion

        #region Overrides of RenderingItemViewModel

        /// <summary>
        /// This picks a default sensor orientation from the first tooth region added, and it runs
        /// at most once for each item.
        /// </summary>
        protected override void HandleAnatomicRegionsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.HandleAnatomicRegionsCollectionChanged(sender, e);

            if (_setOnce)
            {
                return;
            }

            // The flag is set before the checks below, so the first change uses up the single
            // chance even when it is not a lone Add, such as a removal or an add of several
            // regions.
            _setOnce = true;
            // Only an Add that leaves exactly one region can pick an orientation. If several
            // regions are present, no single tooth can decide it.
            if (AnatomicRegions.Count != 1 || e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                return;
            }

            switch (AnatomicRegions.First().LogicalName)
            {
                case AnatomicRegionName.TOOTH_11 :
                case AnatomicRegionName.TOOTH_12 :
                case AnatomicRegionName.TOOTH_13 :
                case AnatomicRegionName.TOOTH_21 :
                case AnatomicRegionName.TOOTH_22 :
                case AnatomicRegionName.TOOTH_23 :
                case AnatomicRegionName.TOOTH_51 :
                case AnatomicRegionName.TOOTH_52 :
                case AnatomicRegionName.TOOTH_61 :
                case AnatomicRegionName.TOOTH_62 :
                {
                    // The teeth in this group default to ToothUp.
                    SensorOrientation = SensorOrientation.ToothUp;
                    break;
                }
                case AnatomicRegionName.TOOTH_24 :
                case AnatomicRegionName.TOOTH_25 :
                case AnatomicRegionName.TOOTH_26 :
                case AnatomicRegionName.TOOTH_27 :
                case AnatomicRegionName.TOOTH_28 :
                case AnatomicRegionName.TOOTH_34 :
                case AnatomicRegionName.TOOTH_35 :
                case AnatomicRegionName.TOOTH_36 :
                case AnatomicRegionName.TOOTH_37 :
                case AnatomicRegionName.TOOTH_38 :
                case AnatomicRegionName.TOOTH_63 :
                case AnatomicRegionName.TOOTH_64 :
                case AnatomicRegionName.TOOTH_65 :
                case AnatomicRegionName.TOOTH_73 :
                case AnatomicRegionName.TOOTH_74 :
                case AnatomicRegionName.TOOTH_75 :
                {
                    // The teeth in this group default to ToothUpDistal.
                    SensorOrientation = SensorOrientation.ToothUpDistal;
                    break;
                }
                case AnatomicRegionName.TOOTH_31 :
                case AnatomicRegionName.TOOTH_32 :
                case AnatomicRegionName.TOOTH_33 :
                case AnatomicRegionName.TOOTH_41 :
                case AnatomicRegionName.TOOTH_42 :
                case AnatomicRegionName.TOOTH_43 :
                case AnatomicRegionName.TOOTH_71 :
                case AnatomicRegionName.TOOTH_72 :
                case AnatomicRegionName.TOOTH_81 :
                case AnatomicRegionName.TOOTH_82 :
                {
                    // The teeth in this group default to ToothUpMesial.
                    SensorOrientation = SensorOrientation.ToothUpMesial;
                    break;
                }
                case AnatomicRegionName.TOOTH_14 :
                case AnatomicRegionName.TOOTH_15 :
                case AnatomicRegionName.TOOTH_16 :
                case AnatomicRegionName.TOOTH_17 :
                case AnatomicRegionName.TOOTH_18 :
                case AnatomicRegionName.TOOTH_44 :
                case AnatomicRegionName.TOOTH_45 :
                case AnatomicRegionName.TOOTH_46 :
                case AnatomicRegionName.TOOTH_47 :
                case AnatomicRegionName.TOOTH_48 :
                case AnatomicRegionName.TOOTH_53 :
                case AnatomicRegionName.TOOTH_54 :
                case AnatomicRegionName.TOOTH_55 :
                case AnatomicRegionName.TOOTH_83 :
                case AnatomicRegionName.TOOTH_84 :
                case AnatomicRegionName.TOOTH_85 :
                {
                    // The teeth in this group default to ToothRight.
                    SensorOrientation = SensorOrientation.ToothRight;
                    break;
                }
                default:
                {
                    // Any single region outside the listed tooth numbers throws here, which
                    // includes regions that are not teeth at all.
                    throw new ArgumentOutOfRangeException();
                }
            }
        }

        public new ITemplateViewModel Parent
        {
            // This cast throws if the base parent was set to anything other than an
            // ITemplateViewModel.
            get => (ITemplateViewModel)base.Parent;
            set => base.Parent = value;
        }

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
            // An existing menu is reused unless recreate is requested.
            if (!(ContextMenu is null) && !recreate)
            {
                return;
            }

            // When the caller gives no source, the commands bind to this item. The caller can pass
            // another object that exposes the same command property names.
            var bindingSource = source ?? this;
            var contextMenuItems = new ContextMenu();

            // The property paths are taken with nameof, so renaming a rotate command also changes
            // the binding path. The first entry rotates clockwise and the second
            // counter-clockwise.
            contextMenuItems.Items.Add(GenerateMenuItem(bindingSource, nameof(RotateClockwise), false));
            contextMenuItems.Items.Add(GenerateMenuItem(bindingSource, nameof(RotateCounterClockwise), true));

            ContextMenu = contextMenuItems;
        }

        #endregion

        #region Implementation of IInstanceItemViewModel

        IInstanceViewModel IInstanceItemViewModel.Parent
        {
            get => Parent;
            // Assigning a parent that is not an ITemplateViewModel throws an InvalidCastException.
            set => Parent = (ITemplateViewModel)value;
        }

        #endregion

        #region Overrides of RenderingItemViewModel

        /// <inheritdoc/>
        IRenderingViewModel IRenderingItemViewModel.Parent 
        { 
            get => Parent; 
            // Assigning a parent that is not an ITemplateViewModel throws an InvalidCastException.
            set => Parent = (ITemplateViewModel)value; 
        }

        #endregion
    }
}
