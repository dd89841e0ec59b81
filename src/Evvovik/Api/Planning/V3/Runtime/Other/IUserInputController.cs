/*
 * Lock returns an IDisposable, so callers can scope it with a using block.
 */
using System;

namespace Evvovik.Api.Planning.V3.Runtime.Other {
  public interface IUserInputController {
    IDisposable Lock();
  }
}
