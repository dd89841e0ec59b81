using Evvovik.Business.KeyboardCommandManager.Contracts;

namespace Evvovik.Sidexis.Business.KeyboardCommandManager.Contracts
{
    /// <summary>
    /// Hands the key presses of the shell to the bindings registered for them; a control registers its bindings
    /// while it lives and deregisters them when it is disposed.
    /// </summary>
    public interface IKeyboardCommandDispatcher
    {
        void RegisterKeyboardCommand(KeyboardCommandBindingItem keyboardCommandBindingItem);

        void DeRegisterKeyboardCommand(KeyboardCommandBindingItem keyboardCommandBindingItem);
    }
}
