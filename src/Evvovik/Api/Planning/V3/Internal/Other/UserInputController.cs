/*
 * Adapts the shell's user input controller to the API's interface by forwarding Lock.
 */
using System;
using VelnoLin.Shell.Contracts.UserInput;

namespace Evvovik.Api.Planning.V3.Internal.Other
{
    internal class UserInputController : Runtime.Other.IUserInputController
    {
        private readonly Func<IUserInputController> _fenterixUserInputControllerFactory;

        public UserInputController(Func<IUserInputController> fenterixUserInputControllerFactory)
        {
            _fenterixUserInputControllerFactory = fenterixUserInputControllerFactory;
        }

        public IDisposable Lock()
        {
            // The factory runs on every call, so the shell controller is obtained at call time,
            // not at construction; the caller owns the returned IDisposable.
            return _fenterixUserInputControllerFactory().Lock();
        }
    }
}
