/*
 * Carries one flag with the application-close events; it is set at construction and stays writable
 * afterwards through IsS4ServerDown.
 */
namespace VelnoLin.Presentation.Shell.Contracts.Events
{
    public class AppCloseEventPayload
    {
        #region Constructors (1) 

        public AppCloseEventPayload(bool isS4ServerDown)
        {
            IsS4ServerDown = isS4ServerDown;
        }

        #endregion Constructors 

        #region Properties (1) 

        public bool IsS4ServerDown { get; set; }

        #endregion Properties 
    }
}
