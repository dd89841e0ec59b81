/*
 * Pairs an eraser plugin's Guid with the erase parameters for each category that plugin should
 * process.
 */
using System;
using System.Collections.Generic;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation
{
  internal class EraseJob
  {
    public Guid EraserGuid { get; set; }

    public List<CategoryEraseParameters> RawDataCategories { get; set; }

  }
}
