/*
 * Holds the display state of one mesh in a CAD/CAM case: its name, colour, visibility, selection,
 * focus, opacity, normal and vertex-order flags and texture use. Every setter reports its change
 * through the base class's property-changed notification. A static version 1 metadata map covers
 * the GUID, name, colour and visibility. IsRelevantPropertyForSession picks out visibility and
 * colour changes from that notification stream. The mesh itself is reached through MeshModel,
 * which only the three-argument constructor sets.
 */
using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.CadCam
{
    public class MeshAnnotationModel : NotifyPropertyChangedBase,
                                       IMeshAnnotationModel
    {
        #region Static and Constant Members

        /// <summary>
        /// FromRgb makes the colour fully opaque. Neither constructor copies it into MeshColor; it
        /// is only offered through DefaultMeshColor.
        /// </summary>
        public static readonly System.Windows.Media.Color DEFAULT_MESH_COLOR =
            System.Windows.Media.Color.FromRgb(206, 197, 130);

        private static readonly GenericTypeMapper _metaDataMapper = new GenericTypeMapper();

        /// <summary>
        /// Registers the meta data mapping of this type.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        private static void DefineMapV1()
        {
            // Version 1 maps GUID, Name, MeshColor and IsVisible, each to the same type. Opacity,
            // the selection, focus, normal, vertex-order and texture flags, and ID are not listed
            // here.
            MetaDataMapper.DefineMap<MeshAnnotationModel>(1, "VelnoLin.Business.MediaManagement.CadCam.MeshAnnotationModel", true)
                .Prop<Guid, Guid>(i => i.GUID, null, null, null)
                .Prop<string, string>(i => i.Name, null, null, null)
                .Prop<System.Windows.Media.Color, System.Windows.Media.Color>(i => i.MeshColor, null, null, null)
                .Prop<bool, bool>(i => i.IsVisible, null, null, null);
        }

        [Mapper]
        public static GenericTypeMapper MetaDataMapper
        {
            get { return _metaDataMapper; }
        }

        #endregion


        public MeshAnnotationModel()
        {
            // The ID is drawn from the shared generator, keyed by the interface type. MeshModel
            // stays null and GUID keeps its default, so ModelType can only be used on instances
            // built with a mesh.
            _id = ModelIdsGenerator.Instance.GetNextNonQueuedId(typeof(IMeshAnnotationModel));
        }

        /// <summary>
        /// The annotation of a mesh of a CAD/CAM case, numbered by the frame in the order the case's meshes are found.
        /// </summary>
        public MeshAnnotationModel(IMeshModel meshModel, string name, int id)
        {
            _meshModel = meshModel;
            // The mesh's Guid is copied once here as a value. A later change on the mesh is not
            // seen through GUID.
            _guid = meshModel.Guid;
            _name = name;
            _id = id;
        }


        #region IMeshAnnotationModel Members

        private Guid _guid;

        public Guid GUID
        {
            get { return _guid; }
            private set { _guid = value; }
        }

        private readonly string _description = Resources.Resources.AnnotModel_MeshAnnotationModelDescription;

        public string Description
        {
            get {return _description;}
        }

        private string _name;
        public string Name
        {
            get {return _name;}
            set {CompareSetRaiseProperty(ref _name, value, () => Name);}
        }

        /// <summary>
        /// The descriptor lives on the mesh, not on this annotation. Reads and writes go straight
        /// through MeshModel, and this class raises no change notification for them.
        /// </summary>
        public CadCamMeshDescriptor ModelType
        {
            get { return MeshModel.MeshDescriptor; }
            set { MeshModel.MeshDescriptor = value; }
        }

        private readonly IMeshModel _meshModel;
        public IMeshModel MeshModel
        {
            get { return _meshModel; }
        }

        private double _opacity;
        public double Opacity
        {
            get {return _opacity;}
            set {CompareSetRaiseProperty(ref _opacity, value, () => Opacity); }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get {return _isVisible;}

            set
            {
                // The explicit check means assigning the current value raises no IsVisible
                // notification. This matters because visibility counts as a session-relevant
                // change.
                if (_isVisible == value) return;

                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get {return _isSelected;}

            set
            {
                // No comparison is made here, so every assignment raises IsSelected, even when the
                // value is unchanged.
                _isSelected = value;

                RaisePropertyChanged("IsSelected");
            }
        }

        private bool _isFocused;
        public bool IsFocused
        {
            get {return _isFocused;}
            set {CompareSetRaiseProperty(ref _isFocused, value, () => IsFocused);}
        }

        private bool _flipNormals;
        public bool FlipNormal
        {
            get { return _flipNormals; }
            set { CompareSetRaiseProperty(ref _flipNormals, value, () => FlipNormal); }
        }

        private bool _swapVertexOrdering;

        public bool SwapVertexOrdering
        {
            get { return _swapVertexOrdering; }
            set { CompareSetRaiseProperty(ref _swapVertexOrdering, value, () => SwapVertexOrdering); }
        }

        private bool _useTexture;

        public bool UseTexture
        {
            get { return _useTexture; }
            set
            {
                // As with IsSelected, UseTexture is raised on every assignment.
                _useTexture = value;
                RaisePropertyChanged("UseTexture");
            }
        }

        private System.Windows.Media.Color _meshColor;

        public System.Windows.Media.Color MeshColor
        {
            get { return _meshColor; }
            set
            {
                // The colour is raised on every assignment with no equality check. A session
                // listener will therefore see a MeshColor change even when the same colour is
                // written again.
                _meshColor = value;
                RaisePropertyChanged("MeshColor");
            }
        }

        public System.Windows.Media.Color DefaultMeshColor { get { return DEFAULT_MESH_COLOR; } }

        private readonly int _id;

        public int ID
        {
            get { return _id; }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Subscribes the handler to the base class's PropertyChanged event. It is virtual so a
        /// derived model can change how handlers are attached.
        /// </summary>
        public virtual void AddEventHandler(
            System.ComponentModel.PropertyChangedEventHandler eventHandler)
        {
            PropertyChanged += eventHandler;
        }

        public virtual void RemoveEventHandler(
            System.ComponentModel.PropertyChangedEventHandler eventHandler)
        {
            PropertyChanged -= eventHandler;
        }

        #endregion


        public bool IsRelevantPropertyForSession(string propertyName)
        {
            // The comparison is an exact, case-sensitive match, so "isVisible" returns false. A
            // null name throws, because Equals is called on it. Property names raised through the
            // lambda-based setters are reported as irrelevant.
            return propertyName.Equals("IsVisible") ||
                   propertyName.Equals("MeshColor");
        }
    }
}
