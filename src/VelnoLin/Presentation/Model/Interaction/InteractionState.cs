/*
 * A state-machine state that carries an interaction and an interactor response, plus a free-form
 * description. Interaction and Response can be set only from within this assembly, while
 * Description is public. Interaction starts as a NoSpecificInteraction rather than null.
 */
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Scenes3D.StateMachine;

namespace VelnoLin.Presentation.Model.Interaction {
    public class InteractionState : State {
        private IInteraction _interaction;
        public IInteraction Interaction {
            get => _interaction;
            internal set => _interaction = value;
        }

        private InteractorResponse _response;
        public InteractorResponse Response {
            get => _response;
            internal set => _response = value;
        }

        private string _description;
        public string Description {
            get => _description;
            set => _description = value;
        }

        public InteractionState() {
            _interaction = new NoSpecificInteraction();
        }
    }
}
