/*
 * Filter handle for the unsharp filter with five mutable integer settings; the parameterless
 * constructor fills them with defaults.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public class UnsharpFilterParameters : IFilterHandle
    {
        /// <summary>
        /// Defaults in argument order: kernel type 0, Radius1 2000, Radius2 0, Amount 1500,
        /// Threshold 0.
        /// </summary>
        public UnsharpFilterParameters()
            : this(0, 2000, 0, 1500, 0)
        {
        }

        public UnsharpFilterParameters(int kernelType, int radius1, int radius2, int amount, int threshold)
        {
            KernelType = kernelType;
            Radius1 = radius1;
            Radius2 = radius2;
            Amount = amount;
            Threshold = threshold;
        }

        public int KernelType { get; set; }

        public int Radius1 { get; set; }

        public int Radius2 { get; set; }

        public int Amount { get; set; }

        public int Threshold { get; set; }

        /// <summary>
        /// Fixed regardless of the settings.
        /// </summary>
        public string Name
        {
            get
            {
                return FilterConstants.NameUnsharpFilter;
            }
        }
    }
}
