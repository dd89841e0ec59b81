/*
 * Holds the known phases as static read-only instances, each with a string key that only this
 * class can set.
 */
namespace VelnoLin.Presentation.Controls.Contracts
{
    public class Phase
    {
        public string Key { get; private set; }
        public static readonly Phase Exam     = new Phase(){Key = "Exam"};
        public static readonly Phase PlanTreat  = new Phase(){Key = "Plan&Treet"};
        public static readonly Phase Output     = new Phase(){Key = "Output"};


    }
}
