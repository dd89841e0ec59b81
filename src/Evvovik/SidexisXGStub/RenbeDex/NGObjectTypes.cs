/*
 * Ruler-side bit flags that combine with OR; NGRulerAll is 1|2|4|8 = 15.
 */
namespace Evvovik.SidexisXGStub.RenbeDex
{
    public class NgObjectTypes 
    {
        public const int NGRulerNone = 0;
        public const int NGRulerLeft = 1;
        public const int NGRulerRight = 2;
        public const int NGRulerTop = 4;
        public const int NGRulerBottom = 8;
        public const int NGRulerAll = 15;
    }
}
