/*
 * Pairs a dialog option's description text with an Action callback, both fixed at construction.
 */
using System;

namespace Evvovik.Api.Common.V1.Shell
{
  public class DialogOption
  {
    public DialogOption(string description, Action callback)
    {
      this.Description = description;
      this.Callback = callback;
    }

    public string Description { get; private set; }
    public Action Callback { get; private set; }
  }
}
