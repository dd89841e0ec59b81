/*
 * Builds lookup tables from transfer-function models and packs colors into 32-bit integers.
 */
using System;
using System.Threading.Tasks;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    public static class TransferFunctionMappers
    {
        public static Func<ArgbColor, uint> ColorToUIntBGRA
        {
            get
            {
                // Blue goes in the low byte and alpha in the high byte: A 0xFF, R 0x10, G 0x20, B
                // 0x30 gives 0xFF102030.
                return color => color.B | ((uint)color.G) << 8 | ((uint)color.R) << 16 | ((uint)color.A) << 24;
            }
        }

        public static TLut[] CreateLut<TTransferFuncResult, TLut>(
            this ITransferFuncModel<double, TTransferFuncResult> transferFunc, TransferFuncLutSampler sampler, Func<TTransferFuncResult, TLut> converter)
        {
            var resultLut = new TLut[sampler.LutSize];

            // Each position writes only its own index, so the parallel iterations never share a
            // slot.
            Parallel.ForEach(sampler, pos => 
                 resultLut[pos.OutputPos] = converter(TransferFuncAggregators.Aggregate<double, TTransferFuncResult>(transferFunc.Elements, pos.InputPos)));

            return resultLut;

        }
    }
}
