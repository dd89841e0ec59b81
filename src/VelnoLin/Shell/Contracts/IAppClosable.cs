using VelnoLin.Tools.Types;

// ReSharper disable CheckNamespace

namespace VelnoLin.Shell.Contracts
{
    /// <summary>
    /// Component which uses this interface can prevent the user from closing the application.
    /// </summary>
    public interface IAppClosable
    {
        /// <summary>
        /// Could the user close the application.
        /// </summary>
        /// <returns>True if the user can close the application else false.</returns>
        bool IsAppClosable();
        /// <summary>
        ///    Attach a app closing stakeholder.
        /// </summary>
        /// <param name="stakeholder"> Stakeholder of the closing application.</param>
        void AttachAppClosingStakeholder(IClosable stakeholder);
        /// <summary>
        ///    Detach a app closing stakeholder.
        /// </summary>
        /// <param name="stakeholder"> Stakeholder of the closing application.</param>
        void DetachAppClosingStakeholder(IClosable stakeholder);
    }
}
