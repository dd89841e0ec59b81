/*
 * Holds one controller type, fixed at construction; instances are created through an internal
 * constructor.
 */
using System;

namespace VelnoLin.Tools.Extensions.Communication
{
    public sealed class ControllerInfo
    {
        private readonly Type _controllerType;

        internal ControllerInfo(Type controllerType)
        {
            _controllerType = controllerType;
        }

        public Type ControllerType => _controllerType;
    }
}
