/*
 * Requires implementers to hand back a parameterless Action through ExecuteOnClosing.
 */
using System;

namespace WELVEZA.Business
{
    interface IAppCloseOverride
    {
        Action ExecuteOnClosing();
    }
}
