/*
 * Extension that maps a UNC name to Local when it points at the local host and to Remote
 * otherwise. A null name throws ArgumentNullException.
 */
using VelnoLin.Infrastructure.Core.IO;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public static class MediaShareOptionConverter
    {
        public static MediaShareOption ToMediaShareOption(this UncName uncName)
        {
            if (uncName == null)
            {
                throw new System.ArgumentNullException("uncName");
            }

            if (uncName.IsOnLocalHost)
            {
                return MediaShareOption.Local;
            }

            return MediaShareOption.Remote;
        }
    }
}
