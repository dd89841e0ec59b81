namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   /// <summary>
   /// Stores metadata for grayscale adjustments (used e.g. for volume media).
   /// </summary>
   public class GrayscaleAdjustment
   {
      /// <summary>
      /// Default value for bone in the gray spectrum
      /// </summary>
      public const double DefaultBoneValue = 1600;

      /// <summary>
      /// Convenience constructor that uses ideal initial values (soft tissue bone colors)
      /// </summary>
      public GrayscaleAdjustment() : this(0.5, 1.0, DefaultBoneValue)
      {
      }

      /// <summary>
      /// Constructs a new <see cref="GrayscaleAdjustment"/> from the given values
      /// </summary>
      /// <param name="windowCenter"></param>
      /// <param name="windowWidth"></param>
      /// <param name="boneReferenceValue"></param>
      public GrayscaleAdjustment(double windowCenter, double windowWidth, double boneReferenceValue)
      {
         // Values are stored as given, with no range check; the 0.0 to 1.0 range in the property
         // docs is not enforced.
         WindowCenter = windowCenter;
         WindowWidth = windowWidth;
         BoneReferenceValue = boneReferenceValue;
      }

      /// <summary>
      /// Window center value between 0.0 and 1.0 that is used for volume rendering
      /// </summary>
      public double WindowCenter { get; set; }

      /// <summary>
      /// Window width value between 0.0 and 1.0 that is used in conjunction
      /// with the window center to adjust grayscale value ranges for volume rendering
      /// </summary>
      public double WindowWidth { get; set; }

      /// <summary>
      /// Hounsfield reference value for bone.
      /// </summary>
      public double BoneReferenceValue { get; set; }

      /// <summary>
      /// Difference in Hounsfield value to <see cref="DefaultBoneValue"/>, so that the value can
      /// be added to raw data values.
      /// </summary>
      public double BoneShiftValue => BoneReferenceValue - DefaultBoneValue;
   }
}
