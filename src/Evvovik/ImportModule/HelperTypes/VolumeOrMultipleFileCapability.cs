/*
 * Bit flags for how a selection can be opened; VolumeOrMultipleFiles is Volume plus MultipleFiles,
 * value 6.
 */
using System;

namespace Evvovik.ImportModule.HelperTypes
{
  [Flags]
  public enum VolumeOrMultipleFileCapability
  {
    AbortOnly = 1,
    Volume = 2,
    MultipleFiles = 4,
    VolumeOrMultipleFiles = Volume | MultipleFiles,
  }
}
