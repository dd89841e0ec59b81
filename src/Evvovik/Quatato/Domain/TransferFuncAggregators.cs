/*
 * Color combiners and a fold that merges the outputs of several transfer-function elements for one
 * input, with each element choosing how its value joins the running result.
 */
using System;
using System.Collections.Generic;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    public static class TransferFuncAggregators
    {
        public static Func<ArgbColor, ArgbColor, ArgbColor> Max
        {
            get
            {
                return (color1, color2) => new ArgbColor(Math.Max(color1.A, color2.A),
                                                          Math.Max(color1.R, color2.R), Math.Max(color1.G, color2.G),
                                                          Math.Max(color1.B, color2.B));
            }
        }

        public static Func<ArgbColor, ArgbColor, ArgbColor> MaxRgbDiscardSecondA
        {
            get
            {
                // Alpha always comes from the first argument, which is the accumulated value when
                // used by Aggregate.
                return (color1, color2) => new ArgbColor(color1.A,
                                                          Math.Max(color1.R, color2.R), Math.Max(color1.G, color2.G),
                                                          Math.Max(color1.B, color2.B));
            }
        }

        public static Func<ArgbColor, ArgbColor, ArgbColor> MediumRgba
        {
            get
            {
                // A fully transparent side is ignored; otherwise each channel is averaged, so
                // alphas 100 and 200 give 150.
                return (color1, color2) => color2.A == 0 ? color1 : (color1.A == 0 ? color2 : new ArgbColor((color1.A+ color2.A)/2f,
                                                          (color1.R + color2.R) / 2f, (color1.G + color2.G) / 2f,
                                                          (color1.B + color2.B) / 2f));
            }
        }

        public static TOut Aggregate<TIn, TOut>(this IEnumerable<ITransferFuncElement<TIn, TOut>> elements, TIn value)
        {
            // The fold starts at default(TOut), and an empty sequence returns that default. Each
            // element combines through its own aggregator, so order matters: if every element uses
            // DiscardFirst, the result is the last element's value.
            var ret = default(TOut);
            foreach (var el in elements)
            {
                ret = el.AggregatorFunc(ret, el.GetValue(value));
            }
            return ret;
        }

        public static Func<T, T, T> DiscardFirst<T>()
        {
            return (v0, v1) => v1;
        }
    }
}
