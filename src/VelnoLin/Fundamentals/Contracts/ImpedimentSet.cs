namespace VelnoLin.Fundamentals.Contracts
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The impediments collected by a check, in the order they were found, each reason once. An
    /// empty set means the command may proceed.
    /// </summary>
    public class ImpedimentSet : IEnumerable<Impediment>
    {
        private readonly List<Impediment> _impediments = new List<Impediment>();

        public ImpedimentSet()
        {
        }

        public ImpedimentSet(IEnumerable<Impediment> impediments)
        {
            foreach (var impediment in impediments)
                Add(impediment);
        }

        /// <summary>
        /// A reason that is already in the set is not added a second time.
        /// </summary>
        public void Add(Impediment impediment)
        {
            if (impediment != null && !_impediments.Contains(impediment))
                _impediments.Add(impediment);
        }

        public bool IsEmpty() => _impediments.Count == 0;

        public IEnumerator<Impediment> GetEnumerator() => _impediments.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => string.Join(", ", _impediments.Select(impediment => impediment.ToString()));
    }
}
