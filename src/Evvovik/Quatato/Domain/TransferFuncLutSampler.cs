/*
 * Enumerates LutSize evenly spaced input positions, each paired with its table index, for filling
 * a lookup table.
 */
using System.Collections;
using System.Collections.Generic;

namespace Evvovik.Quatato.Domain
{
    public class TransferFuncLutSampler : IEnumerable<TransferFuncLutSampler.Position> 
    {
        public int LutSize { get; private set; }
        private double m_InputMin;
        private double m_InputMax;

        /// <summary>
        /// The default input range is 0 to 1.
        /// </summary>
        public TransferFuncLutSampler(int lutSize) : this(lutSize, 0.0d, 1.0d) 
        {
            LutSize = lutSize;
        }

        public TransferFuncLutSampler(int lutSize, double inputMin, double inputMax)
        {
            LutSize = lutSize;
            m_InputMin = inputMin;
            m_InputMax = inputMax;
        }

        public IEnumerator<Position> GetEnumerator()
        {
            double x = m_InputMin;
            // The step is the range divided by LutSize, so the last input stays one step below the
            // maximum: size 4 over 0..1 gives 0, 0.25, 0.5 and 0.75. A size of 0 or less yields
            // nothing.
            double incr = (m_InputMax-m_InputMin)/LutSize;
            int outPos = 0;
            for (; outPos < LutSize; outPos++)
            {
                yield return new Position { InputPos = x, OutputPos = outPos };
                x += incr;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public struct Position
        {
            public double InputPos;
            public int OutputPos;
        }
    }
}
