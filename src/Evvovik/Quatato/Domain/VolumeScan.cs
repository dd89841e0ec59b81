using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;

using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;

namespace Evvovik.Quatato.Domain {
  /// <summary>
  /// VolumeScan represents an Image captured with medical imaging equipment like CT volume scans including reconstructed slices of those volumes
  /// </summary>
  public class VolumeScan : IExternalDataOwner, IDomainObject, ITransformable {

    #region Members

    private readonly DateTime m_Created = DateTime.Now;

    private readonly Transformation m_CurrentTransform = new Transformation();

    private DateTime m_DateOfScan = DateTime.Today;

    private bool m_DateOfScanEditable = true;
    
    /// <summary>
    /// Starts at construction time, so later setter calls can only advance it from there.
    /// </summary>
    private DateTime m_DependenciesLastModified = DateTime.Now;

    private Guid m_ISATag = Guid.NewGuid();
    
    /// <summary>
    /// Stays 0 until the store assigns it; this class has no setter for it.
    /// </summary>
    private long m_ID = new Int64();

    private DateTime m_LastModified;

    private int m_BitDepth;

    private long m_CheckSum;

    private string m_Description;

    private DicomImportParameter m_DicomParams;
    
    private string m_Manufacturer;

    private string m_Modality;

    private string m_OriginalID;

    private string m_RelativePathToVolumeData;

    private int m_SizeX;

    private int m_SizeY;

    private int m_SizeZ;

    private string m_Title;
    
    private IVolumeSupplier m_VolumeSupplier;

    private double m_VoxelSizeX;

    private double m_VoxelSizeY;

    private double m_VoxelSizeZ;
    
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public VolumeScan() {
      // Set only here, so DataProperties is never null after construction.
      DataProperties = new VolumeDataProperties();
    }

    /// <summary>
    /// The scan of a volume known by its id (its tag) and the size of its voxels.
    /// </summary>
    public VolumeScan(Guid isaTag, Size3D voxelSize) : this() {
      ISATag = isaTag;
      VoxelSize = voxelSize;
    }

    /// <summary>
    /// Finalizer
    /// </summary>
    ~VolumeScan() {
      // Passes false so that no managed objects, including the supplier, are touched from the
      // finalizer thread.
      Dispose(false);
    }
    #endregion

    #region Properties
    /// <summary>
    /// ID of a stored object.
    /// This property is virtual to support substitution by an NHibernate mapping
    /// </summary>
    public virtual Int64 ID {
      get { return m_ID; }
    }

    /// <summary>
    /// LastModified is a timestamp property, which is set when an object is put to the store/database
    /// IT IS EXCLUSIVELY INTENDED TO BE SET BY THE STORE MANAGER, NOT BY APPLICATION CODE
    /// This property is virtual to support substitution by an NHibernate mapping
    /// </summary>
    public virtual DateTime LastModified {
      get { return m_LastModified; }
    }

    /// <summary>
    /// ISATag is a unique, automatically created marker to distinguish collection objects from each other
    /// </summary>
    public virtual Guid ISATag {
      get { return m_ISATag; }
      set {
        // Guid.Empty is rejected because equality and hashing rely on the tag. Changing a valid
        // tag also changes the hash code, so an instance already stored in a hash collection can
        // no longer be found there.
        if (value.Equals(Guid.Empty)) {
          throw new ArgumentNullException("Isa-Tag must not be null or empty");
        }
        m_ISATag = value;
        DependenciesLastModified = DateTime.Now;     
      }
    }

    /// <summary>
    /// Bit depth of a volume scan.
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping
    /// </remarks>
    /// <remarks>
    /// Is not changed during Scan manipulation.
    /// </remarks>
    public virtual int BitDepth {
      get { return m_BitDepth; }
      set { m_BitDepth = value; }
    }
    
    /// <summary>
    /// Checksum of a volume scan
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping
    /// </remarks>
    public virtual Int64 CheckSum {
      get { return m_CheckSum; }
      set { m_CheckSum = value; }
    }
    
    /// <summary>
    /// Creation time of a volume scan.
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping
    /// </remarks>
    public virtual DateTime Created {
      get { return m_Created; }
    }

    /// <summary>
    /// Data properties of the volume.
    /// </summary>
    public virtual VolumeDataProperties DataProperties {
      get;
      private set;
    }

    /// <summary>
    /// Date of scan.
    /// </summary>
    /// <remarks>
    /// This property is read only if DateOfScanEditable is set to false.
    /// </remarks>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual DateTime DateOfScan {
      get { return m_DateOfScan; }
      set {
        // When not editable, the assignment is silently ignored, with no exception and no
        // timestamp change.
        if (m_DateOfScanEditable) {
          m_DateOfScan = value;
          DependenciesLastModified = DateTime.Now;
        }
      }
    }

    /// <summary>
    /// Is the date of the scan editable (used for user added volumes) or read only (for imported volumes).
    /// </summary>
    public virtual bool DateOfScanEditable {
      get { return m_DateOfScanEditable; }
      set { m_DateOfScanEditable = value; }
    }

    /// <summary>
    /// Should be the time of the latest modifiaction of any of the scan 
    /// dependent files on disk, or of any other manually edited data, just
    /// as thumbnails, DateOfScan, OriginalID, Title, Description, ...
    /// Used for cache handling.
    /// </summary>
    public virtual DateTime DependenciesLastModified {
      get { return m_DependenciesLastModified; }
      set { 
        // The timestamp only moves forward. An older value is ignored, so concurrent or
        // out-of-order updates can never make the cache look fresher than it is.
        if (value > m_DependenciesLastModified) {
          m_DependenciesLastModified = value;
        }
      }
    }

    /// <summary>
    /// Free text Description of a volume scan.
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping
    /// </remarks>
    public virtual string Description {
      get { return m_Description; }
      set {
        // Text fields go through GlobalDefs.GetLengthCheckedValue with a per-field limit. Edits
        // that the user sees advance DependenciesLastModified for cache handling.
        m_Description = GlobalDefs.GetLengthCheckedValue(value, GlobalDefs.Length512);
        DependenciesLastModified = DateTime.Now; 
      }
    }

    /// <summary>
    /// DicomImportParameter will be set if a volume was imported from pure unpatched DICOM data 
    /// </summary>
    public virtual DicomImportParameter DicomParams {
      get { return m_DicomParams; }
      set { 
        m_DicomParams = value;
        DependenciesLastModified = DateTime.Now;
      }
    }

    /// <summary>
    /// Image Container Reference of surface.
    /// </summary>
    public virtual IVolumeSupplier VolumeSupplier {
      get { return m_VolumeSupplier; }
      set { m_VolumeSupplier = value;  }
    }
    
    /// <summary>
    /// Manufacturer of the volume scan equipment
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping
    /// </remarks>
    public virtual string Manufacturer {
      get { return m_Manufacturer; }
      // Unlike Title or Description, Manufacturer does not advance DependenciesLastModified.
      set { m_Manufacturer = GlobalDefs.GetLengthCheckedValue(value, GlobalDefs.Length100); }
    }

    /// <summary>
    /// Modality of the volume scan.
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual string Modality {
      get { return m_Modality; }
      // Modality does not advance DependenciesLastModified either.
      set { m_Modality = GlobalDefs.GetLengthCheckedValue(value, GlobalDefs.Length20); }
    }

    /// <summary>
    /// Original ID of a volume scan (defined for example by a DICOM tag)
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual string OriginalID {
      get { return m_OriginalID; }
      set {
        m_OriginalID = GlobalDefs.GetLengthCheckedValue(value, GlobalDefs.Length100);
        DependenciesLastModified = DateTime.Now;   
      }
    }

    /// <summary>
    /// Relative path to data on disk, it is the responsibility of the caller
    /// to resolve the absolute path by merging it with the data store root 
    /// path. VolumeScan does not take care of the data store absolute path.
    /// </summary>
    public virtual string RelativePathToExternalData {
      get { return m_RelativePathToVolumeData; }
      set { m_RelativePathToVolumeData = value; }
    }

    /// <summary>
    /// Dimension3D vector of the volume, only for convenience
    /// </summary>
    public virtual Dimension3D VolSize {
      get { return new Dimension3D(m_SizeX, m_SizeY, m_SizeZ); }
      // Writes the size fields directly. Like SizeX, SizeY and SizeZ, this does not advance
      // DependenciesLastModified.
      set { m_SizeX = value.X; m_SizeY = value.Y; m_SizeZ = value.Z; }
    }
    
    /// <summary>
    /// Number of voxels of a volume in X direction (horizontal)
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual int SizeX {
      get { return m_SizeX; }
      set { m_SizeX = value; }
    }

    /// <summary>
    /// Number of voxels of a volume in Y direction (vertical)
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual int SizeY {
      get { return m_SizeY; }
      set { m_SizeY = value; }
    }

    /// <summary>
    /// Number of voxels of a volume in Z direction
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual int SizeZ {
      get { return m_SizeZ; }
      set { m_SizeZ = value; }
    }

    /// <summary>
    /// Free text Title of a volume scan.
    /// A short string to identify a volume scan. By default, the user
    /// does not see the OriginalID - only the Title.
    /// </summary>
    /// <remarks>
    /// Containing empty strings or null is allowed, which will be treated as user has not set a title.
    /// </remarks>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual string Title {
      get { return m_Title; }
      set {
        m_Title = GlobalDefs.GetLengthCheckedValue(value, GlobalDefs.Length100);
        DependenciesLastModified = DateTime.Now;   
      }
    }
    
    /// <summary>
    /// Size of a volume in World coordinates (millimeters)
    /// </summary>
    public virtual Size3D VoxelSize {
      get { return new Size3D(m_VoxelSizeX, m_VoxelSizeY, m_VoxelSizeZ); }
      set { m_VoxelSizeX = value.X; m_VoxelSizeY = value.Y; m_VoxelSizeZ = value.Z; }
    }

    /// <summary>
    /// Voxel size in X in millimeters
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual double VoxelSizeX {
      get { return m_VoxelSizeX; }
      set { m_VoxelSizeX = value; }
    }

    /// <summary>
    /// Voxel size in Y in millimeters
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual double VoxelSizeY {
      get { return m_VoxelSizeY; }
      set { m_VoxelSizeY = value; }
    }

    /// <summary>
    /// Voxel size in Z in millimeters
    /// </summary>
    /// <remarks>
    /// Virtual to support substitution by an NHibernate mapping.
    /// </remarks>
    public virtual double VoxelSizeZ {
      get { return m_VoxelSizeZ; }
      set { m_VoxelSizeZ = value; }
    }

    /// <summary>
    /// Volume size in X in millimeters
    /// </summary>
    public virtual double VolumeSizeX {
      // Voxel size times voxel count, for example 0.2 mm × 500 voxels = 100 mm. It is 0 until both
      // values are set.
      get { return VoxelSizeX * SizeX; }
    }

    /// <summary>
    /// Volume size in Y in millimeters
    /// </summary>
    public virtual double VolumeSizeY {
      get { return VoxelSizeY * SizeY; }
    }

    /// <summary>
    /// Volume size in Z in millimeters
    /// </summary>
    public virtual double VolumeSizeZ {
      get { return VoxelSizeZ * SizeZ; }
    }

    #endregion

    #region overrides
    /// <summary>
    /// Indicates whether an object is identical to the current object.
    /// </summary>
    /// <returns>
    /// true if the specified object is equal to the current object; otherwise, false.
    /// </returns>
    /// <param name="obj">Object to compare with the current object. </param>
    public override bool Equals(object obj) {
      // VolumeScan declares no == operator, so this is a reference comparison.
      if (this == obj) {
        return true;
      }
      if (obj == null) {
        return false;
      }
      if (!(obj is VolumeScan)) {
        return false;
      }
      var other = (VolumeScan)obj;
      // Identity is the ISATag alone. Two scans with different IDs or contents but the same tag
      // compare equal.
      return (ISATag == other.ISATag);
    }

    /// <summary>
    /// Gets the hashcode of the ISATag property.
    /// </summary>
    /// <returns>
    /// Hashcode.
    /// </returns>
    /// <remarks>
    /// If HashCode changes, e.g. when the user modifies the ISATag, any
    /// hash collection using this object will be inconsistent, so don't
    /// modify the ISATag ever!
    /// </remarks>
    public override int GetHashCode() {
      // The hash must come from the same field as Equals, so that equal scans hash alike.
      return m_ISATag.GetHashCode();
    }

    /// <summary>
    /// Gets the best textual description of this volume scan. 
    /// </summary>
    /// <returns>
    /// Title, DateOfScan or LastModified property as string, in that order of preference.
    /// </returns>
    public override string ToString() {
      if (!string.IsNullOrEmpty(Title)) {
        return Title;
      } else if (DateOfScan != GlobalDefs.DateTimeInitValue) {
        return DateOfScan.ToString("yyyy-MM-dd");
      } else {
        return LastModified.ToString("yyyy-MM-dd");
      }
    }

    /// <summary>
    /// Gets the transformation matrix from World coordinates to Voxel coordinates.
    /// </summary>
    /// <returns>
    /// Transformation matrix from World coordinates to Voxel coordinates.
    /// </returns>
    /// <remarks>
    /// Allocates 2 respectively 1 size 3D and 1 matrix - call non
    /// time-critical only, better pass tranform object around,
    /// </remarks>
    public virtual Utilities.VolumeWorldToVoxelTransform GetWorldVoxelTransform() {
      // Combines the current final matrix with the voxel count and voxel size, and builds a new
      // object on every call.
      return new Utilities.VolumeWorldToVoxelTransform(m_CurrentTransform.GetFinalMatrix(), (Size3D)VolSize, VoxelSize);
    }
      
    #endregion

    #region IDisposable
    /// <summary>
    /// Implements IDisposable
    /// </summary>
    /// <param name="disposing">True if called from Dispose, false it has been called from finalizer</param>
    protected virtual void Dispose(bool disposing) {
      // Only explicit disposal releases data. The finalizer path skips this because the supplier
      // is a managed object that may already have been finalized. The release is queued behind all
      // pending volume access tasks so that running readers keep their data until they finish. The
      // lambda reads VolumeSupplier when it runs, not when it is queued.
      if (disposing && VolumeSupplier != null) {
        // Generates a task unaware of access (R/W) - this is judged a pattern, which can be accepted
        VolumeAccessTasks.Instance.EnqueueWhenAllFinished(tasks => {
            Trace.WriteLine("Calling VolumeSupplier.ReleaseData()");
            VolumeSupplier.ReleaseData();
          });
      }
    }
    #endregion

    #region ITransformable

    /// <summary>
    /// Gets the current transform.
    /// </summary>
    [IgnoreDataMember]
    public virtual Transformation CurrentTransform {
      get { return m_CurrentTransform; }
      // The held Transformation instance is never replaced. The new value becomes its parent, so
      // existing references to CurrentTransform stay valid, and the getter does not return the
      // object that was set.
      set { m_CurrentTransform.Parent = new BasicTransform(value); }
    }
#endregion

    #region IDomainObject

    /// <summary>
    /// Releases all unmanaged resources.
    /// </summary>
    /// <remarks>
    /// Calls Dispose(true) and GC.SupressFinalize .
    /// </remarks>
    public virtual void Dispose() {
      Dispose(true);
      // After an explicit Dispose, the finalizer must not run Dispose(false) again.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Gets the external data owner supplier.
    /// </summary>
    /// <returns>
    /// Data supplier of this owner.
    /// </returns>
    public virtual IExternalDataSupplier GetExternalDataSupplier() {
      return VolumeSupplier;
    }

    /// <summary>
    /// Gets the identifier of this aggregation root object.
    /// </summary>
    /// <returns>
    /// DB identifier.
    /// </returns>
    public virtual Int64 GetID() {
      return m_ID;
    }

    /// <summary>
    /// Sets the external data owner supplier.
    /// </summary>
    /// <param name="dataSupplier">
    /// The DataSupplier. If of the wrong type for this class, then
    /// the property is set to null.
    /// </param>
    public virtual void SetExternalDataSupplier(IExternalDataSupplier dataSupplier) {
      try {
        // A supplier of the wrong type throws InvalidCastException, which the catch turns into a
        // null supplier rather than an error.
        var newSupplier = (IVolumeSupplier)dataSupplier;
        // Data is handed over only when the supplier type changes and a volume is already loaded.
        // A same-type replacement transfers nothing, and the old supplier is not released here.
        if (newSupplier != null && VolumeSupplier != null &&
          VolumeSupplier.GetType() != newSupplier.GetType() &&
          VolumeSupplier.GetVolume() != null) {
          newSupplier.TakeOverData(VolumeSupplier);
        }
        VolumeSupplier = newSupplier;

      }
      catch (InvalidCastException) {
        VolumeSupplier = null;
      }
    }
#endregion
  }
}
