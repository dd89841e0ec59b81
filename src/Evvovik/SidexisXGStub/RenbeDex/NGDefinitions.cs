/*
 * Groups two unsigned message constants and a shared 1900-01-01 date, which is a mutable static
 * field rather than a constant.
 */
using System;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public static class NGDefinitions 
    {
        public const uint IDM_EXECUTE_TAKEFRAME_NG = 7210;
        public const uint WM_COMMAND = 273;

        public static DateTime oleSpecialEmptyDate = new DateTime(1900, 1, 1);
    }
}
