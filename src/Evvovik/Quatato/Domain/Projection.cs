/*
 * Abstract base for projections: holds three sampling values, a gray transfer function and a
 * thickness, and leaves subclasses to turn a WPF point or integer pixel coordinates into a Ray.
 */
using VelnoLin.Tools.CppCliLib;
using System.Windows;

namespace Evvovik.Quatato.Domain
{
    public abstract class Projection
    {
        public double SamplingU { get; set; }

        public double SamplingV { get; set; }

        public double SamplingW { get; set; }

        public ITransferFuncModelGray TransferFunction { get; set; }

        public double Thickness { get; set; }

        public abstract Ray GetRay(Point position);

        public abstract Ray GetRay(int x, int y);
    }
}
