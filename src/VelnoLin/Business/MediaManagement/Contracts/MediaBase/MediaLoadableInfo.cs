/*
 * Combines two conditions into one loadability flag.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   public class MediaLoadableInfo
   {
      /// <summary>
      /// With both defaults, runtime support true and registration false, IsLoadable is false, so a
      /// loadable instance needs registration passed as true.
      /// </summary>
      public MediaLoadableInfo(bool supportedByRuntime = true, bool mediaRegistrationAvailable = false)
      {
         SupportedByRuntime = supportedByRuntime;
         MediaRegistrationAvailable = mediaRegistrationAvailable;
      }

      public bool IsLoadable => SupportedByRuntime && MediaRegistrationAvailable;

      public bool SupportedByRuntime { get; private set; }

      public bool MediaRegistrationAvailable { get; private set; }
   }
}
