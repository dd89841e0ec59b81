using System;

namespace VelnoLin.Tools.Extensions.Modularity.Contracts
{
    /// <summary>
    /// Event arguments for the <see cref="ICompositionModule._OnStageRegistationReady"/> event handler.
    /// </summary>
    public class StageregistrationReadyEventArgs
    {
        public StageregistrationReadyEventArgs()
        {
            ProceedInitialization = true;
        }


        /// <summary>
        /// Boolean value which tells the caller if the event handler has handled its duties of registrating its objects inside the corresponding stage (Phase), this the caller should proceed with the execution of this stage.
        /// </summary>
        public bool ProceedInitialization { get; set; }
    }
}
