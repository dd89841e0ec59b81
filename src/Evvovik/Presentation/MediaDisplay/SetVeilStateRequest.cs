using VelnoLin.Tools.Callbacks.Contracts;

namespace Evvovik.Presentation.MediaDisplay
{
    /// <summary>
    /// This <see cref="IRequest"/> asks for changing the <see cref="VeilState"/> of a <see cref="LightDeskViewModel"/>'s
    /// <see cref="LightDeskViewModel.Veil"/>.
    /// </summary>
    internal class SetVeilStateRequest : IRequest
    {
        private readonly bool _veilState;

        /// <summary>
        /// The requested veil state is fixed at construction and cannot change afterwards.
        /// </summary>
        public SetVeilStateRequest(bool veilState)
        {
            _veilState = veilState;
        }

        public bool VeilState => _veilState;
    }
}
